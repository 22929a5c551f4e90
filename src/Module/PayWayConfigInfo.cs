/*
 * Plain value holding a payment way's name, sprite name and pay-way key; the constructor takes
 * name before spriteName.
 */
namespace CoreKit.Module
{
    public struct PayWayConfigInfo
    {
        public string spriteName;
        public string Name;
        public string PayWay;

        public PayWayConfigInfo(string name, string spriteName, string payWay)
        {
            this.Name = name;
            this.spriteName = spriteName;
            this.PayWay = payWay;
        }
    }
}
