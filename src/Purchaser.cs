/*
 * Sets up the store with two products: a subscription and a non-consumable manager. Once the store
 * answers, it records the subscription's localized price, rebuilds the subscription infos and
 * passes the state to PurchaseHandler. Purchases show the loading panel, and a processed or failed
 * purchase hides it again; the purchased and OnInitEvent events let other code react. controller
 * and extensions stay null until OnInitialized, so Buy and RestorePurchases first check for them
 * and otherwise answer a frame later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store listener: initialises the VIP subscription and the manager product, keeps the
/// subscription infos PurchaseHandler reads, and runs purchases and restores.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser _Instance;
    public static event Action purchased;
    public static event Action OnInitEvent;

    public string PRODUCT_SUB = "vip_weekly";
    public string PRODUCT_MANAGER = "offline_manager";
    public string subPrice = "";
    public List<SubscriptionInfo> infos = new List<SubscriptionInfo>();
    public NotificationWindow notificationWindow;

    /// <summary>
    /// Null until the store has initialised, or for good if initialisation failed; Buy and
    /// RestorePurchases test this field rather than a separate ready flag.
    /// </summary>
    IStoreController controller;
    IExtensionProvider extensions;

    void Awake()
    {
        _Instance = this;
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(PRODUCT_SUB, ProductType.Subscription);
        builder.AddProduct(PRODUCT_MANAGER, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        subPrice = controller.products.WithID(PRODUCT_SUB).metadata.localizedPriceString;
        // Runs before OnInitEvent is raised, so listeners already find infos and the VIP state
        // filled in.
        CheckSubscription();
        // Grants the manager from a receipt the store still holds when the save lacks it; the
        // GameMaster.manager test keeps OnBuyManager from running again once recorded.
        if (controller.products.WithID(PRODUCT_MANAGER).hasReceipt && !GameMaster.manager)
            PurchaseHandler._Instance.OnBuyManager();
        OnInitEvent?.Invoke();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Store initialisation failed: " + error);
    }

    void CheckSubscription()
    {
        // Cleared first because this runs at init, after each subscription purchase and after a
        // restore, and would otherwise add duplicate entries; with no owned subscription infos
        // stays empty, yet OnSubscribe is still called.
        infos.Clear();
        foreach (Product product in controller.products.all)
        {
            if (product.definition.type == ProductType.Subscription && product.hasReceipt)
                infos.Add(new SubscriptionManager(product, null).getSubscriptionInfo());
        }
        PurchaseHandler._Instance.OnSubscribe();
    }

    public void BuySubscription()
    {
        Buy(PRODUCT_SUB);
    }

    public void BuyManager()
    {
        Buy(PRODUCT_MANAGER);
    }

    void Buy(string productId)
    {
        if (controller == null)
        {
            // A frame later, as a store answer would be: SubscriptionClass shows the loading panel
            // after this call returns.
            StartCoroutine(NextFrame(() => WindowManager._Instance.loadingPanel.SetActive(false)));
            return;
        }
        WindowManager._Instance.loadingPanel.SetActive(true);
        controller.InitiatePurchase(productId);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        WindowManager._Instance.loadingPanel.SetActive(false);
        string id = e.purchasedProduct.definition.id;
        if (id == PRODUCT_SUB)
        {
            CheckSubscription();
            purchased?.Invoke();
        }
        else if (id == PRODUCT_MANAGER)
        {
            PurchaseHandler._Instance.OnBuyManager();
        }
        // Complete tells the store the product has been delivered, so this purchase is not handed
        // to ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        WindowManager._Instance.loadingPanel.SetActive(false);
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }

    public void RestorePurchases()
    {
        // With no store or no connection the player gets the noInternet alert, shown on the next
        // frame like a store answer.
        if (controller == null || !AdvertisementManager._Instance.CheckConnection())
        {
            StartCoroutine(NextFrame(() => ShowRestoreResult(NotificationWindow.alertMode.noInternet)));
            return;
        }
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            CheckSubscription();
            purchased?.Invoke();
            // A true result only means the restore ran; restoreDone is shown only if the player is
            // now a VIP member, otherwise nothingToRestore.
            ShowRestoreResult(result && PurchaseHandler._Instance.IsVIPMember() ? NotificationWindow.alertMode.restoreDone : NotificationWindow.alertMode.nothingToRestore);
        });
    }

    System.Collections.IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }

    void ShowRestoreResult(NotificationWindow.alertMode mode)
    {
        WindowManager._Instance.loadingPanel.SetActive(false);
        notificationWindow.gameObject.SetActive(true);
        notificationWindow.SetText(mode);
    }
}
