using System;
using UnityEngine;

/// <summary>
/// Singleton listener that registers currency packs as consumables and credits bills when a
/// purchase is processed.
/// </summary>
public class Purchaser : UnityEngine.Purchasing.IStoreListener {
    private static UnityEngine.Purchasing.IStoreController MyStoreController;          // The Unity Purchasing system.
    private static UnityEngine.Purchasing.IExtensionProvider MyStoreExtensionProvider; // The store-specific Purchasing subsystems.

    private static Purchaser _Instance;                 // Private static instance of singleton
    public static Purchaser Instance{                   // Singleton public accessor
        get {
            //Create instance if none
            if (_Instance == null){
                // Created on first access. Constructing it does not start store setup.
                _Instance = new Purchaser();
            }
            //Return the instance
            return _Instance;
        }
    }

    #region User Methods
    /// <summary>
    /// Repeated calls do nothing once both store references are set. Those references only arrive
    /// later, in OnInitialized.
    /// </summary>
    public static void Initialize(){
        //If we haven't set up the Unity Purchasing reference
        if (!IsInitialized())
        {
            //Initialize using standard packs
            InitializePurchasing(CurrencyPacks.All);    //*** We must create an array containing the IDs of the items we want to buy ***
        }
    }

    //Initialize items
    public static void InitializePurchasing(string[] ids){
        //If we have already connected to Purchasing ...
        if(IsInitialized()){ return; } //... we are done

        //Create a builder, first passing in a suite of Unity provided stores.
        UnityEngine.Purchasing.ConfigurationBuilder builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());

        //Add all our products into the builder
        foreach (string id in ids)
        {
            // Each id is registered under the same name for both the Apple and Google stores.
            builder.AddProduct(id, UnityEngine.Purchasing.ProductType.Consumable, new UnityEngine.Purchasing.IDs(){
                { id, UnityEngine.Purchasing.AppleAppStore.Name},
                { id, UnityEngine.Purchasing.GooglePlay.Name}
            });
        }
        //Kick off the remainder of the set-up with an asynchrounous call, passing the configuration and this class instance.
        UnityEngine.Purchasing.UnityPurchasing.Initialize(Instance, builder);
    }
    
    //Check if item purchasing is available
    public static bool IsInitialized(){
        // Both references are assigned together in OnInitialized. Either being null means setup
        // has not finished, or it failed.
        return (MyStoreController != null && MyStoreExtensionProvider != null);
    }
    

    //Fetch product data for "productId"
    public static UnityEngine.Purchasing.ProductMetadata GetProductData(string productId)
    {
        // Setup is asynchronous, so an early call starts it and still returns null.
        Initialize();
        try
        {
            if (IsInitialized()){
                //Fetch the product to buy via its identifier
                UnityEngine.Purchasing.Product product = MyStoreController.products.WithID(productId);
                //If the looked-up product exists and is available to buy
                if (product != null && product.availableToPurchase){
                    //Return the product's metadata
                    return product.metadata;
                }
            }
        }
        catch (Exception e){
            // Store exceptions are logged and turned into a null result.
            UnityEngine.Debug.Log("GetProductDatas: FAIL. Exception during retrieval. " + e);
        }
        // Null covers several cases: not initialized, unknown id, product not purchasable, or an
        // exception.
        return null;
    }

    //Try to Buy Item
    //NOTE: purchasing is asynchronous
    //If the purchase succeeds, ProcessPurchase() gets called with the product.
    //If the purchase fails, OnPurchaseFailed() gets called with the product and the reason for the failure.
    public static void BuyProductID(string productId)
    {
        // A call before OnInitialized logs "Not initialized" and buys nothing; the caller must try
        // again later.
        Initialize();
        try
        {
            if (IsInitialized()) {
                //Fetch the item to buy via its identifier
                UnityEngine.Purchasing.Product product = MyStoreController.products.WithID(productId);
                //If the looked-up item exists and is available to buy
                if (product != null && product.availableToPurchase){ Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    //... buy the item
                    MyStoreController.InitiatePurchase(product); }
                else{
                    // Covers both an id the store does not know and a product it will not sell
                    // now.
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }else{
                //Otherwise ...
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e){
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    //Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    //Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        //If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            //... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Restoring needs the Apple extension, which exists only after initialization.
            return;
        }

        //If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            //... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            //Fetch the Apple store-specific subsystem
            UnityEngine.Purchasing.IAppleExtensions apple = MyStoreExtensionProvider.GetExtension<UnityEngine.Purchasing.IAppleExtensions>();
            //Begin the asynchronous process of restoring purchases
            apple.RestoreTransactions((result)=>{
                //The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }else{
            //Otherwise ...
            //... We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    #endregion

    #region IStoreListener
    //Called when Unity IAP is ready to make purchases.
    public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
    {
        // Setting both references here is what makes IsInitialized true.
        Debug.Log("OnInitialized: PASS");
        //Set the controller
        MyStoreController = controller;
        //Set the extension
        MyStoreExtensionProvider = extensions;
    }

    //Called when Unity IAP encounters an unrecoverable initialization error. Initialization will not succeed.
    public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
    {
        // After this callback, IsInitialized stays false, and the next Initialize call starts
        // setup again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    //Called when a purchase completes.
    //May be called at any time after OnInitialized().
    public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
    {
        //Begin processing
        bool success = false;
        // Ids match ordinally, and CurrencyPacks.Value[i] is the bill amount for
        // CurrencyPacks.All[i], so both arrays must stay aligned. Complete is returned even for
        // unrecognised ids, so those are not delivered again.
        for (int i = 0; i < CurrencyPacks.All.Length; i++)
        {
            //If item.ID is a string we know about ...
            if (string.Equals(args.purchasedProduct.definition.id, CurrencyPacks.All[i], StringComparison.Ordinal))
            {
                //... start the purchase process
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                //Create the bill update
                StoreData.IncrementInventory(Currencies.Bills, CurrencyPacks.Value[i]);
                //Done
                success = true;
                i = CurrencyPacks.All.Length;
                break;
            }
        }

        //If we have not succeeded and exited, we have an unrecognized ID in our hands ...
        if (!success)
        {
            //... report the situation and stop.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        //Return a flag indicating wither this product has completely been received, or if the application needs 
        //to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        //saving purchased products to the cloud, and when that save is delayed. 
        return UnityEngine.Purchasing.PurchaseProcessingResult.Complete;
    }

    //Called when a purchase fails.
    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason)
    {
        //Report error
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
    #endregion
}
