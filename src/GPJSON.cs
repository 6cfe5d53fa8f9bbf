using UnityEngine;

/// <summary>
/// Remote game parameters for the rating prompt.
/// </summary>
public class GPJSON : MonoBehaviour
{
    public static GPJSON _Instance;

    public float time_delay_before_rating_popup_can_appear;
    public int display_1_when_user_reaches_level;
    public int display_2_when_user_reaches_level;
    public int display_3_when_user_reaches_level;
    public int hours_frequency;

    void Awake()
    {
        _Instance = this;
    }
}
