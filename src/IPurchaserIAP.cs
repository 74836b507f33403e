using System;

/// <summary>
/// In-app purchases by store product id.
/// </summary>
public interface IPurchaserIAP
{
    bool HasItem(string productId);
    UnityEngine.Purchasing.Product GetProductsWithID(string productId);
    void AddProduct(PurchaserIAP.ProductData productData);
    void Buy(string productId, Action<string> onSuccess, Action<string> onFail);
}
