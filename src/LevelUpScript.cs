/*
 * Prepares the level-up panel. Subscribers, including free subscriptions, see the new button set
 * and everyone else the old one. All three labels are formatted through GetNumber. An amount of
 * 150 shows 150, 300 and 300. Every frame, the shine follows whether the double button is
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelUpScript : MonoBehaviour
{

    public TextMeshProUGUI normalBtnTxt;
    public TextMeshProUGUI rewardBtnTxt;
    public TextMeshProUGUI VIPBtnTxt;

    public GameObject oldButtons;
    public GameObject newButtons;
    public Button dblBtn;
    public GameObject shine;

    public void SetLevelUpPanel (BigInteger amount)
    {
        newButtons.SetActive(false);
        oldButtons.SetActive(false);

        if (PurchaseHandler._Instance.isSubscribed || PurchaseHandler._Instance.isFreeSub) {
            newButtons.SetActive(true);
        }
        else {
            oldButtons.SetActive(true);
        }
        normalBtnTxt.text = GameController._Instance.GetNumber(amount.ToString());
        rewardBtnTxt.text = GameController._Instance.GetNumber((amount*2).ToString());
        VIPBtnTxt.text = GameController._Instance.GetNumber((amount * 2).ToString());

    }

    private void Update() {
        if (dblBtn.interactable) {
            shine.SetActive(true);
        }
        else if (!dblBtn.interactable) {
            shine.SetActive(false);
        }
    }
}
