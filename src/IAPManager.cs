using System;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine;

/// <summary>
/// Sells the single non-consumable "noads" product and records the purchase in PlayerPrefs.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so they outlive this component. A later instance's Start won't initialize
    /// a second time.
    /// </summary>
    private static IStoreController m_StoreController; //Reference to the Purchasing system
    private static IExtensionProvider m_StoreExtensionProvider; //Reference to store-specific Purchasing subsystems

    /// <summary>
    /// This id must match the product configured in the store. ProcessPurchase compares it
    /// ordinally, so case matters.
    /// </summary>
    public static string product_noAds = "noads";

    private void Start()
    {    
        if (m_StoreController == null) InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        if (IsInitialized()) return; //If we have already connected to Purchasing ...

        // Setup is asynchronous. The result arrives in OnInitialized or OnInitializeFailed.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()); //Create a builder, first passing in a suite of Unity provided stores.

        builder.AddProduct(product_noAds, ProductType.NonConsumable); //Add a product to sell / restore by way of its identifier

        UnityPurchasing.Initialize(this, builder); //Kick off the remainder of the set-up with an asynchronous call, passing the configuration and this class' instance
    }

    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized. Until then, purchases are refused
        // with a log.
        return m_StoreController != null && m_StoreExtensionProvider != null; //Only say we are initialized if both the Purchasing references are set.
    }

    //User begins the process by pressing a buy button wired up to a method
    public void BuyNoAds()
    {
        BuyProductID(product_noAds); //Buy the No Ads product
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized()) //If Purchasing has been initialized ...
        {
            Product product = m_StoreController.products.WithID(productId); //Look up the Product reference

            if (product != null && product.availableToPurchase) //If the look up found a product for this device's store and that product is ready to be sold
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product); //Purchase the product
            }
            else Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase"); //Signal an error if we are unable to buy this product
        }
        else Debug.Log("BuyProductID FAIL. Not initialized."); //Signal an error if we are not yet connected to Purchasing to make purchases
    }

    // --- IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS"); //The Purchasing system has successfully initialized
        m_StoreController = controller; //Overall Purchasing system, configured with products for this application.g
        m_StoreExtensionProvider = extensions; //Store specific subsystem, for accessing device-specific store features
    }

    //The Purchasing system has failed to initialize. Check InitializationFailureReason for more information
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    //Process all purchases made
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, product_noAds, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // GameManager checks this key with PlayerPrefs.HasKey before showing ads.
            PlayerPrefs.SetInt("NoAds", 1);
        }
        else Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id)); //Or ... An unknown product has been purchased by this user.

        // Complete is returned for every product, including unrecognized ones, so the store won't
        // deliver them again.
        return PurchaseProcessingResult.Complete; //Return a flag indicating whether this product has completely been received, or if the application needs to be reminded of this purchase at next app launch
    }

    //Called if a purchase fails, logs it.
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
