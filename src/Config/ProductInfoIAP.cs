/*
 * Serializable in-app purchase product record holding an ID, a channel-side ID, a display name, a
 * granted count, a consume type and a price in cents. Several constructors and chainable setters
 * let callers fill it in pieces. Derived read-only members tell whether the item is consumable,
 * whether the cached price is usable, and what the price is as text.
 */
using CoreKit.Agent;
using System;

namespace CoreKit.Config
{
    [Serializable]
    public class ProductInfoIAP
    {
        /// <summary>
        /// 唯一识别符
        /// </summary>
        public string id;

        /// <summary> 渠道标识 </summary>
        public string channelId;

        /// <summary>
        /// 商品名称
        /// </summary>
        public string displayName;
        
        /// <summary>
        /// 获得数量
        /// </summary>
        public int count;

        /// <summary>
        /// 材料类型
        /// </summary>
        public BasePayAgent.ConsumeType consumeType;

        /// <summary>
        /// 价格（分）
        /// </summary>
        public int price;

        /// <summary>
        /// 是否为消耗type
        /// </summary>

        public bool Consumable => consumeType == BasePayAgent.ConsumeType.Consumable;

        /// <summary>
        /// 本地缓存产品信息内容是否有效，需要更新购买
        /// </summary>
        public bool IsValid => price > 0;

        /// <summary>
        /// 材料显示价格
        /// </summary>
        public string PriceText
        {
            get
            {
                // Prices of zero or below give an empty string, matching IsValid being false.
                if (price <= 0) return "";
                // Divides the cents by 100 and formats with two decimals, so 1999 gives 19.99. The
                // decimal separator follows the current culture.
                return (price / 100.0f).ToString("F2");
            }
        }

        //定义构造函数
        public ProductInfoIAP()
        {
        }

        public ProductInfoIAP(string id, string displayName)
        {
            this.id = id;
            this.displayName = displayName;
        }

        /// <summary>
        /// Does not chain to the other constructors, so displayName stays null and price stays 0.
        /// IsValid therefore stays false until SetPrice is called.
        /// </summary>
        public ProductInfoIAP(string id,int count)
        {
            this.id = id;
            this.count = count;
        }

        public ProductInfoIAP(string id, string displayName, int price) : this(id, displayName)
        {
            this.price = price;
        }

        /// <summary>
        /// Chains through the (id, displayName, price) constructor, which itself chains to (id,
        /// displayName), so all four values are set.
        /// </summary>
        public ProductInfoIAP(string id, string displayName, int price, BasePayAgent.ConsumeType consumeType) : this(id,
            displayName, price)
        {
            this.consumeType = consumeType;
        }


        /// <summary>
        /// Each Set method assigns one field and returns this, allowing calls such as new
        /// ProductInfoIAP().SetId(x).SetPrice(600).
        /// </summary>
        public ProductInfoIAP SetId(string id)
        {
            this.id = id;
            return this;
        }
        
        public ProductInfoIAP SetCount(int count)
        {
            this.count = count;
            return this;
        }

        public ProductInfoIAP SetDisplayName(string displayName)
        {
            this.displayName = displayName;
            return this;
        }

        public ProductInfoIAP SetConsumable(BasePayAgent.ConsumeType consumeType)
        {
            this.consumeType = consumeType;
            return this;
        }

        public ProductInfoIAP SetPrice(int price)
        {
            this.price = price;
            return this;
        }


        /// <summary>
        /// 和渠道商品中id映射的id
        /// </summary>
        /// <param name="channelId"></param>
        /// <returns></returns>
        public ProductInfoIAP SetChannelId(string channelId)
        {
            this.channelId = channelId;
            return this;
        }
    }
}
