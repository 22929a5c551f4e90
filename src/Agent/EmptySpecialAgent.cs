/*
 * A special agent with no native side that always reports itself initialized.
 */
namespace CoreKit.Agent
{
    public class EmptySpecialAgent : BaseSpecialAgent
    {
        public override bool SdkInited => true;
    }
}
