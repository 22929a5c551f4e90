/*
 * Process-wide list of in-app purchase products, reached through a lazily created singleton.
 * Products are looked up by id or by channel id, merged in by id, or marked invalid by setting
 * their price to -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoreKit.Config
{
public class StoreManagerIAP 
{
	private static StoreManagerIAP _instance; //单例
	/// <summary>
	/// Created on first access, not thread-guarded, and always as the base class, so AdjustProducts
	/// runs exactly once on that object.
	/// </summary>
	public static StoreManagerIAP Instance
	{
		get {
			if (_instance == null) {
				_instance = new StoreManagerIAP ();
				_instance.AdjustProducts ();
			}
			return _instance; }
	}

	public List<ProductInfoIAP> products = new List<ProductInfoIAP> (); //当前store的物品
	/// <summary>
	/// Returns the first product with that id, or null after logging an error.
	/// </summary>
	public ProductInfoIAP GetProduct(string id){  //根据id获取物品
		ProductInfoIAP product = products.Find(p=>p.id == id);
		if (product == null) {
			Debug.LogError (string.Format ("IAP product not fount by id : {0}, products list count : {1}", id,products.Count));
		}
		return product;
	}

    /// <summary>
    /// Same as GetProduct, but matches channelId instead of id.
    /// </summary>
    public ProductInfoIAP GetProductByChannelId(string channelId)
    {
        ProductInfoIAP product = products.Find(p => p.channelId == channelId);
        if (product == null)
        {
            Debug.LogError(string.Format("IAP product not fount by channelId : {0}, products list count : {1}", channelId, products.Count));
        }
        return product;
    }

    /// <summary>
    /// Merges by id: a matching product is replaced in place, and a new one is appended. Example:
    /// products [A,B] with input [B',C] and no clearing gives [A,B',C]. A duplicate id inside the
    /// input replaces the entry added earlier.
    /// </summary>
    public void ReplaceProducts(ProductInfoIAP[] productInfos, bool clearOldInfos){ //更新iap物品
		if (clearOldInfos) {
			products.Clear ();
		}
		foreach(ProductInfoIAP newInfo in productInfos){
			int index = products.FindIndex (product => product.id == newInfo.id);
			if (index < 0) {
				products.Add (newInfo); 
			} else {
				products [index] = newInfo;
			}
		}
	}

	/// <summary>
	/// Changes the existing objects in place, so any code holding these products sees price -1.
	/// </summary>
	public void SetProductsInvalid(){ //设置为无效状态
		foreach (ProductInfoIAP p in products) {
			p.price = -1;
		}
	}

	/// <summary>
	/// Empty here; Instance calls it once right after creating the shared object.
	/// </summary>
	public virtual void AdjustProducts(){
	}
}
}
