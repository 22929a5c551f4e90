/*
 * Checks two persistence helpers: SerializedData<T>, which keeps one static data instance and
 * saves it to per-index files under persistentDataPath, and StoreManagerIAP's product list, which
 * is replaced or merged by id and searched by id or by channel id.
 */
using System.IO;
using CoreKit.Agent;
using CoreKit.Config;
using CoreKit.Util;
using UnityEngine;
using Xunit;

namespace CoreKit.Tests
{
    public class SaveData : SerializedData<SaveData>
    {
        public int score;
    }

    public class DataTests
    {
        [Fact]
        public void SerializedDataStartsNewAndSavesPerIndex()
        {
            var basePath = Application.persistentDataPath + "/corekit.tests.savedata.data";
            // Index -1 adds no suffix, and other indexes go before ".data"; the parameterless Save
            // and Load use the unsuffixed file.
            Assert.Equal(basePath, SaveData.GetPath(-1));
            Assert.Equal(Application.persistentDataPath + "/corekit.tests.savedata2.data", SaveData.GetPath(2));
            File.Delete(basePath);

            Assert.Equal(0, SaveData.data.score);
            SaveData.data.score = 7;
            SaveData.Save(2);
            SaveData.data.score = 1;
            SaveData.Save();
            SaveData.Load(2);

            Assert.Equal(7, SaveData.data.score);
            SaveData.Load();
            Assert.Equal(1, SaveData.data.score);
            File.WriteAllText(SaveData.GetPath(3), "{bad");
            // A file that cannot be parsed resets data to a fresh instance with score 0 instead of
            // throwing.
            SaveData.Load(3);
            Assert.Equal(0, SaveData.data.score);
        }

        [Fact]
        public void StoreReplacesFindsAndInvalidatesProducts()
        {
            Hub.Reset();
            var store = StoreManagerIAP.Instance;
            store.ReplaceProducts(new[] { new ProductInfoIAP("gem", "Gems", 1999).SetChannelId("ch_gem"), new ProductInfoIAP("coin", "Coins", 0) }, true);

            // With false the products merge by id: coin is replaced in place and vip is appended
            // after the existing entries.
            store.ReplaceProducts(new[] { new ProductInfoIAP("coin", "Coins", 99), new ProductInfoIAP("vip", "VIP", 600, BasePayAgent.ConsumeType.UnConsumable) }, false);

            Assert.Equal(new[] { "gem", "coin", "vip" }, store.products.ConvertAll(p => p.id));
            // The price is held in hundredths, so 1999 shows as "19.99".
            Assert.Equal(("19.99", true), (store.GetProduct("gem").PriceText, store.GetProduct("gem").IsValid));
            Assert.Equal("gem", store.GetProductByChannelId("ch_gem").id);
            Assert.False(store.GetProduct("vip").Consumable);
            Assert.Null(store.GetProduct("none"));
            Assert.True(Hub.Logged("IAP product not fount by id : none, products list count : 3"));
            Assert.Null(store.GetProductByChannelId("none"));
            Assert.True(Hub.Logged("IAP product not fount by channelId : none"));

            // Invalidating blanks every price text and marks each product not valid.
            store.SetProductsInvalid();
            Assert.Equal(("", false), (store.GetProduct("coin").PriceText, store.GetProduct("coin").IsValid));
            // With true the list is replaced, so an empty array clears it.
            store.ReplaceProducts(new ProductInfoIAP[0], true);
            Assert.Empty(store.products);
        }
    }
}
