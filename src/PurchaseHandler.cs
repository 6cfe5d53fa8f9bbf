/*
 * Holds the player's subscription state and handles the manager purchase. OnSubscribe reads the
 * subscription product's status from Purchaser and sets at most one of isSubscribed or isFreeSub.
 * IsVIPMember counts either one. _Instance is assigned in Start.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseHandler : MonoBehaviour
{
    public static PurchaseHandler _Instance;

    public bool isFreeSub;
    public bool isSubscribed;

    void Start()
    {
        _Instance = this;
    }

    /// <summary>
    /// True for a paid subscription or a free trial.
    /// </summary>
    public bool IsVIPMember()
    {
        if(isSubscribed || isFreeSub)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnSubscribe()
    {
        // If more than one info carries the subscription ID, the last one checked decides both
        // flags.
        foreach (var info  in Purchaser._Instance.infos)
        {
            if (info.getProductId() == Purchaser._Instance.PRODUCT_SUB)
            {
                if (info.isSubscribed() == Result.True)
                {
                    isSubscribed = true;
                    isFreeSub = false;
                }
                else if (info.isFreeTrial() == Result.True)
                {
                    isFreeSub = true;
                    isSubscribed = false;
                }
                else
                {
                    isSubscribed = false;
                    isFreeSub = false;
                }
                
            }
        }
    }

    /// <summary>
    /// Setting GameMaster.manager lets CheckTimeMoney pay full offline earnings beyond two hours;
    /// saving keeps it across sessions.
    /// </summary>
    public void OnBuyManager() {
        GameMaster.manager = true;
        WindowManager._Instance.CloseManagerPanel();
        WindowManager._Instance.CheckManagerBtn();
        GameMaster._Instance.Save();
    }
}
