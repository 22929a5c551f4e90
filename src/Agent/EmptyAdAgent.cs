/*
 * Ad agent whose scenario, load and readiness calls reach no native side, and which always reports
 * its SDK as initialized.
 */
namespace CoreKit.Agent
{
    public class EmptyAdAgent : BaseAdAgent
    {
        public override void callEntryAdScenario(string adName, string sceneId)
        {
            //no impl
        }

        public override void callLoadAllAd()
        {
            //no impl
        }

        public override void callLoadAd(string adName)
        {
            //no impl
        }

        public override bool callIsAdReady(string adName)
        {
            // Always false, since nothing is ever loaded here.
            return false;
        }

        public override bool SdkInited => true;
    }
}
