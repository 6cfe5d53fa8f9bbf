/*
 * Shows a remaining time as whole-second text and sets a fill bar to the share of a total duration
 * still left.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class PowerUpTimers : MonoBehaviour
{
    public TextMeshProUGUI text;

    public Image fill;


    public void SetTime(TimeSpan time, float sec = 120)
    {
        // TimeSpan.ToString gives "hh:mm:ss.fffffff" when there are fractional seconds, so cutting
        // at the first '.' drops them, e.g. 00:01:23.4560000 becomes "00:01:23".
        text.text = time.ToString().Split('.')[0];
        // Remaining share of the total, e.g. 90 seconds left of the default 120 gives 0.75.
        fill.fillAmount = (float)(time.TotalSeconds / sec);
    }
}
