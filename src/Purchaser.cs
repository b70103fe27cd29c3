/*
 * Sets up in-app purchasing of five consumable premium packs and credits a pack once its receipt
 * validates. The store controller and extension provider are static and shared, and Start skips
 * reinitializing once they are set. Until OnInitialized fills them, purchases are logged and
 * dropped, and prices read "n/a". ProcessPurchase passes valid products to
 * Singletons.sm.ItemBought and reports rejected ones to analytics.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class Purchaser : MonoBehaviour, IStoreListener
{

    /// <summary>
    /// Product IDs, registered in InitializePurchasing, passed to BuyProductID and compared against
    /// validated receipt entries in ProcessPurchase.
    /// </summary>
    public static string kProduct90gems = "com.torteren.idlespace.90premium";
    public static string kProduct190gems = "com.torteren.idlespace.190premium";
    public static string kProduct450gems = "com.torteren.idlespace.450premium";
    public static string kProduct1000gems = "com.torteren.idlespace.1000premium";
    public static string kProduct3000gems = "com.torteren.idlespace.3000premium";

    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    void Awake ()
    {
        Singletons.pc = this;
    }

    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProduct90gems, ProductType.Consumable);
        builder.AddProduct(kProduct190gems, ProductType.Consumable);
        builder.AddProduct(kProduct450gems, ProductType.Consumable);
        builder.AddProduct(kProduct1000gems, ProductType.Consumable);
        builder.AddProduct(kProduct3000gems, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Both are set together in OnInitialized, so either being null means initialization has
        // not finished or has failed.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(string which)
    {
        BuyProductID(which);
    }

    public string GetPrice(string which)
    {
        var ret = "n/a";
        if (IsInitialized())
        {
            // Gives the price string already formatted by the store for the user's region.
            ret = m_StoreController.products.WithID(which).metadata.localizedPriceString;
        }
        return ret;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // product is null for an unknown ID, and availableToPurchase excludes products the
            // store cannot sell now. InitiatePurchase finishes later through ProcessPurchase or
            // OnPurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A purchase counts only if Validate does not throw and at least one receipt entry names
        // one of the five pack IDs. The check is local and uses the app identifier.
        var validPurchase = true;

        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);
        var lastID = "n/a";

        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            var tmp = false;
            foreach (IPurchaseReceipt productReceipt2 in result)
            {
                if (productReceipt2.productID == kProduct90gems)
                {
                    tmp = true;
                }
                if (productReceipt2.productID == kProduct190gems)
                {
                    tmp = true;
                }
                if (productReceipt2.productID == kProduct450gems)
                {
                    tmp = true;
                }
                if (productReceipt2.productID == kProduct1000gems)
                {
                    tmp = true;
                }
                if (productReceipt2.productID == kProduct3000gems)
                {
                    tmp = true;
                }
                // Keeps the last entry's ID for the analytics event sent when validation fails.
                lastID = productReceipt2.productID;
            }
            validPurchase = tmp;
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase)
        {
            // Credits by the purchased product's own ID, not by the matching receipt entry.
            Singletons.sm.ItemBought(args.purchasedProduct.definition.id);
        }  else
        {
            AnalyticsEvent.Custom("fraud", new Dictionary<string, object>
            {
                { "product", lastID}
            });
        }

        // Complete is returned on both paths, so the store treats the transaction as finished and
        // does not deliver it again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
