/*
 * Special agent whose privacy, exit-dialog and channel queries are answered synchronously by the
 * linked Java agent.
 */
namespace CoreKit.Agent {
    public class AndroidSpecialAgent : BaseSpecialAgent {
        public override void callPrivacyAgree() {
            Call("callPrivacyAgree");
        }
        
        public override bool callCanShowExitDialog() {
            return Call<bool>("callCanShowExitDialog");
        }

        public override string callGetChannelId() {
            return Call<string>("callGetChannelId");
        }
    }
}
