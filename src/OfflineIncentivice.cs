/*
 * Plays a clock animation that reveals offline earnings in three steps and enables the OK button
 * when it ends. OnEnable reads the earned amount from PowerUpsHandler and formats every string up
 * front. Update then only swaps in the pre-made text as time passes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OfflineIncentivice : MonoBehaviour
{
    public GameObject longHandle;
    public GameObject smallHandle;
    public Button okButton;

    public TextMeshProUGUI earningTxt;
    float timer = 0;
    float longHandleSpeed = 12;
    float smallHandleSpeed = 1;
    public float multiplyer = 5;
    /// <summary>
    /// Total length of the reveal in seconds; it is split into three equal steps.
    /// </summary>
    float maxTime = 3;
    float maxTimeCoe;
    string first;
    string second;
    string third;
    public BigInteger offlineEarn;
    /// <summary>
    /// Last step that played its punch tween (0 to 3), so each tween fires only once.
    /// </summary>
    int jumpText = 0;

    [Header("New Panels")]
    public TextMeshProUGUI normalBtnTxt;
    public TextMeshProUGUI rewardBtnTxt;
    public TextMeshProUGUI VIPBtnTxt;

    private void OnEnable()
    {
        timer = 0;
        okButton.interactable = false;
        // Offline earnings shown at roughly 33%, 50% and 100%, e.g. 1000 gives 330, 500 and 1000.
        // The reward and VIP buttons both show 3x, e.g. 3000.
        offlineEarn = PowerUpsHandler._Instance.timeMoney;
        first = GameController._Instance.GetNumber((offlineEarn * 33 / 100).ToString());
        second = GameController._Instance.GetNumber((offlineEarn * 5 / 10).ToString());
        third = GameController._Instance.GetNumber(offlineEarn.ToString());
        normalBtnTxt.text = GameController._Instance.GetNumber(offlineEarn.ToString());
        rewardBtnTxt.text = GameController._Instance.GetNumber((offlineEarn * 3).ToString());
        VIPBtnTxt.text = GameController._Instance.GetNumber((offlineEarn * 3).ToString());




        earningTxt.text = "$0";
        jumpText = 0;
        // With maxTime 3 this is one second per step.
        maxTimeCoe = maxTime / 3;
    }

    void Update()
    {
        // The timer stops advancing once it reaches maxTime, but the last frame usually pushes it
        // past, which leads to the final else branch.
        if (timer < maxTime)
            timer += Time.deltaTime;

        if(timer <= maxTime)
        {
            // Handles turn clockwise at multiplyer times their speed: 60 and 5 degrees per second
            // with the defaults.
            longHandle.transform.localEulerAngles = new Vector3(0, 0, longHandle.transform.localEulerAngles.z - Time.deltaTime * multiplyer * longHandleSpeed);
            smallHandle.transform.localEulerAngles = new Vector3(0, 0, smallHandle.transform.localEulerAngles.z - Time.deltaTime * multiplyer * smallHandleSpeed);

            if (timer >= maxTimeCoe * 3)
                earningTxt.text = third;
            else if (timer >= maxTimeCoe * 2)
            {
                earningTxt.text = second;

                if(jumpText != 2)
                {
                    jumpText = 2;
                    Go.to(earningTxt.transform, 0.6f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.ElasticPunch));
                }
            }
            else if(timer >= maxTimeCoe)
            {
                earningTxt.text = first;

                if (jumpText != 1)
                {
                    jumpText = 1;
                    Go.to(earningTxt.transform, 0.6f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.ElasticPunch));
                }
            }
        }
        else
        {
            // Final state: full amount shown, OK button enabled, and one last punch.
            earningTxt.text = third;
            okButton.interactable = true;

            if (jumpText != 3)
            {
                jumpText = 3;
                Go.to(earningTxt.transform, 0.6f, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.ElasticPunch));
            }               
        }
    }
}
