/*
 * Drives a VIP subscription screen that refreshes its button labels whenever Purchaser raises its
 * purchased or OnInitEvent events while the screen is enabled. It reads PurchaseHandler's
 * isFreeSub and isSubscribed flags to pick the text, and takes the displayed price from Purchaser.
 * The buy and restore handlers forward to Purchaser, lock the start button and show
 * WindowManager's loading panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionClass : MonoBehaviour
{
    public Button startBtn;
    public GameObject restoreBtn;
    public TextMeshProUGUI detailTxt;
    public TextMeshProUGUI startTxt;
    public TextMeshProUGUI policyTxt;

    /// <summary>
    /// Handlers are attached before the first refresh, so an init or purchase event raised after
    /// enabling still relabels the screen.
    /// </summary>
    private void OnEnable()
    {
        Purchaser.purchased += SetButton;
        Purchaser.OnInitEvent += SetButton;

        SetButton();

        SetPolicy();
    }

    void Start()
    {
    }

    /// <summary>
    /// The price is read only when the screen is enabled, so a later price change shows after the
    /// next enable. The link tags are TextMeshPro rich text.
    /// </summary>
    private void SetPolicy()
    {
        policyTxt.text = "VIP subscription offers a weekly subscription, you will have a 3-days FREE trial period, after this period you will be charged " + Purchaser._Instance.subPrice + ". After buying the subscription, you will unlock the following features: " +
                             "absolutely remove all ads, 2X permanent revenue multiplier, 3X offline gains, daily Nuclear Fire Frenzy, unique VIP targets. This is an Auto-renewable subscription. The subscription is renewed unless you turn it off 24 hours before the period ends. Your account will be charged for renewal as well. Payment will be charged to Google Account at confirmation of purchase. Account will be charged for renewal within 24-hours prior to the end of the current period, and identify the cost of the renewal. Subscriptions may be managed by the user and auto-renewal may be turned off by going to the user's Account Settings after purchase. Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable." +
                             " For more information, check the links below:\n<#4E8CDB>\n" + @"<link=""http://studio.example/en/terms_GI"">Subscription terms                                 </link>" + "\n\n" +
                                 @"<link=""http://www.studio.example/en/privacy_policy"">Privacy policy & Terms of use                           </link>";
    }

    /// <summary>
    /// Removes exactly the handlers OnEnable added, so the static events never call into a disabled
    /// screen.
    /// </summary>
    private void OnDisable()
    {
        Purchaser.purchased -= SetButton;
        Purchaser.OnInitEvent -= SetButton;
    }

    public void SetButton()
    {
        restoreBtn.SetActive(false);

        // isFreeSub is checked first, so with both flags true the price-per-week text wins over
        // the congrats text.
        if (PurchaseHandler._Instance.isFreeSub == true)
        {
            startTxt.text = "Start";
            detailTxt.text = Purchaser._Instance.subPrice + " per week";
        }
        else if (PurchaseHandler._Instance.isSubscribed == true)
        {
            startTxt.text = "Congrats!";
            detailTxt.text = "You are a VIP member";
        }
        else
        {
            startTxt.text = "Start";
            detailTxt.text = "3 days free trial, then " + Purchaser._Instance.subPrice + " per week";
        }
    }

    public void BuySubscription()
    {
        if (PurchaseHandler._Instance.isSubscribed == false)
        {
            Purchaser._Instance.BuySubscription();
            startBtn.interactable = false;
            WindowManager._Instance.loadingPanel.SetActive(true);
        }
    }

    public void RestoreButton()
    {
        // An active loading panel works as a busy flag, so a second restore is not started while
        // one is pending.
        if (!WindowManager._Instance.loadingPanel.activeInHierarchy)
        {
            Purchaser._Instance.RestorePurchases();
            startBtn.interactable = false;
            WindowManager._Instance.loadingPanel.SetActive(true);
        }
    }
}
