/*
 * Decides whether and how to ask the player for a rating, in up to three stages gated by level
 * thresholds and elapsed time read from GPJSON. CheckRating returns early once GameMaster.isRated
 * is set or when AdvertisementManager's connection check fails. Otherwise it picks one of two
 * panel layouts from an ABTest_Save flag. Each stage that passes its gates advances
 * GameMaster.rateQuestionCount and saves. The third stage calls RateGame directly instead of
 * showing the window. _Instance is only assigned in Start, so it cannot be relied on before that.
 */
using System;
using TMPro;
using UnityEngine;

public class RatingManager : MonoBehaviour
{
    public static RatingManager _Instance;
    public GameObject oldPanel, newPanel;
    public TextMeshProUGUI rateUsTxt, rateUsNewTxt;
    // Start is called before the first frame update
    void Start()
    {
        _Instance = this;
    }

    public void CheckRating()
    {
        if (GameMaster.isRated)
            return;
        if (!AdvertisementManager._Instance.CheckConnection())
            return;
        // The panel choice is made before the time and level gates, so it is applied on every
        // call, even when no prompt follows.
        if (ABTest_Save._Instance.popUpAndMainScreen)
        {
            newPanel.SetActive(true);
            oldPanel.SetActive(false);
        }
        else
        {
            newPanel.SetActive(false);
            oldPanel.SetActive(true);
        }
        // Time.time counts seconds since the app started, so this delay restarts every session.
        if (Time.time >= GPJSON._Instance.time_delay_before_rating_popup_can_appear)
        {
            // Stage one records lastRateQuestion, so stage two waits hours_frequency after it.
            if(GameMaster.rateQuestionCount == 0)
            {
                if(GameMaster.level >= GPJSON._Instance.display_1_when_user_reaches_level)
                {
                    WindowManager._Instance.ShowRating();
                    rateUsTxt.text = "Do you like Gun Idle?";
                    rateUsNewTxt.text = "Do you like Gun Idle?";
                    GameMaster.rateQuestionCount++;
                    GameMaster.lastRateQuestion = DateTime.Now;
                    GameMaster._Instance.Save();
                }
            }
            else if(GameMaster.rateQuestionCount == 1)
            {
                if (GameMaster.level >= GPJSON._Instance.display_2_when_user_reaches_level)
                {
                    var diffDate = DateTime.Now - GameMaster.lastRateQuestion;
                    // Elapsed hours are floored, so with hours_frequency 3 a gap of 2 h 59 m (2.98
                    // h) gives 2 and still waits. The gap uses local DateTime.Now on both sides.
                    int hourDif = Mathf.FloorToInt((float)diffDate.TotalHours);
                    if (hourDif >= GPJSON._Instance.hours_frequency)
                    {
                        WindowManager._Instance.ShowRating();
                        rateUsTxt.text = "Do you want to rate it 5 stars?";
                        rateUsNewTxt.text = "Do you want to rate it 5 stars?";
                        GameMaster.rateQuestionCount++;
                        GameMaster.lastRateQuestion = DateTime.Now;
                        GameMaster._Instance.Save();
                    }
                }
            }
            else
            {
                // Reached for any count of 2 or more. Because isRated is set afterwards, the early
                // return at the top stops later calls from getting here again.
                if (GameMaster.level >= GPJSON._Instance.display_3_when_user_reaches_level)
                {
                    var diffDate = DateTime.Now - GameMaster.lastRateQuestion;
                    int hourDif = Mathf.FloorToInt((float)diffDate.TotalHours);
                    if (hourDif >= GPJSON._Instance.hours_frequency)
                    {
                        RateGame();
                        GameMaster.rateQuestionCount++;
                        GameMaster.isRated = true;
                        GameMaster._Instance.Save();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used both by the rating window and by stage three. It marks the game rated and saves before
    /// closing the window, so the prompt never comes back.
    /// </summary>
    public void RateGame()
    {
        Debug.Log("Rated");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.gunidle&hl=en");
        GameMaster.isRated = true;
        GameMaster._Instance.Save();
        WindowManager._Instance.CloseRating();
    }
}
