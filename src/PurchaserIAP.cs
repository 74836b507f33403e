using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP: the store's products are known once the store has
/// initialised; a purchase reports to the callbacks it was started with.
/// </summary>
public class PurchaserIAP : MonoBehaviour, IPurchaserIAP, IStoreListener
{
    /// <summary>
    /// A product as the catalogues name it; an empty Name is an offer with no store purchase.
    /// </summary>
    [Serializable]
    public class ProductData
    {
        public string Name;
    }

    [SerializeField] private ProductData[] _products = new ProductData[0];

    private ConfigurationBuilder _builder;
    private IStoreController _controller;
    private Action<string> _onSuccess;
    private Action<string> _onFail;

    private void Awake()
    {
        _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var product in _products)
        {
            _builder.AddProduct(product.Name, ProductType.Consumable);
        }
    }

    private void Start()
    {
        UnityPurchasing.Initialize(this, _builder);
    }

    public bool HasItem(string productId)
    {
        return GetProductsWithID(productId) != null;
    }

    public Product GetProductsWithID(string productId)
    {
        return _controller?.products.WithID(productId);
    }

    /// <summary>
    /// The store learns of a product only when it initialises, so a store already initialised is
    /// initialised again with the new product added.
    /// </summary>
    public void AddProduct(ProductData productData)
    {
        if (string.IsNullOrEmpty(productData.Name))
        {
            return;
        }
        _builder.AddProduct(productData.Name, ProductType.Consumable);
        if (_controller != null)
        {
            UnityPurchasing.Initialize(this, _builder);
        }
    }

    public void Buy(string productId, Action<string> onSuccess, Action<string> onFail)
    {
        if (_controller == null)
        {
            onFail?.Invoke(productId);
            return;
        }
        _onSuccess = onSuccess;
        _onFail = onFail;
        _controller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        _onSuccess?.Invoke(e.purchasedProduct.definition.id);
        _onSuccess = null;
        _onFail = null;
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAP purchase failed: " + reason);
        _onFail?.Invoke(product?.definition.id);
        _onSuccess = null;
        _onFail = null;
    }
}
