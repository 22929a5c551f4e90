/*
 * An account agent with no native side that always reports itself initialized.
 */
namespace CoreKit.Agent
{
    public class EmptyAccountAgent : BaseAccountAgent
    {
        public override bool SdkInited => true;
    }
}
