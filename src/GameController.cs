using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.SimpleAndroidNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's money and level: credits and spends money (kept in step with GameMaster.money),
/// fills the level bar, pays level-ups, formats amounts, and forwards analytics and notifications.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController _Instance;

    /// <summary>Raised whenever money changes.</summary>
    public static event Action moneyChecker;

    public BigInteger money = new BigInteger();
    public float furryPower = 1f;
    public float gameTimer;

    public TextMeshProUGUI mainMoneyTxt;
    public TextMeshProUGUI levelTxt;
    public Button levelUpBtn;
    public Image levelBar;

    public GameObject flameParticle;
    public GameObject linePrestiges;

    public string amplitudeApiKey = "AMPLITUDE_API_KEY";
    public string tenjinApiKey = "TENJIN_API_KEY";

    static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

    void Awake()
    {
        _Instance = this;
        money = new BigInteger(GameMaster.money, 10);
        Amplitude.Instance.init(amplitudeApiKey);
    }

    void Start()
    {
        UpdateTexts();
    }

    void Update()
    {
        gameTimer += Time.deltaTime;
    }

    /// <summary>
    /// countsTowardLevel is true for earnings and offline money, which fill the level bar, and
    /// false for rewards such as the gift.
    /// </summary>
    public void AddMoney(BigInteger amount, bool countsTowardLevel)
    {
        money += amount;
        GameMaster.money = money.ToString();
        if (countsTowardLevel)
            GameMaster.levelCounter = (new BigInteger(GameMaster.levelCounter, 10) + amount).ToString();
        UpdateTexts();
    }

    public void SpendMoney(BigInteger amount)
    {
        money -= amount;
        GameMaster.money = money.ToString();
        UpdateTexts();
    }

    void UpdateTexts()
    {
        mainMoneyTxt.text = GetNumber(money.ToString());
        levelTxt.text = GameMaster.level.ToString();
        double target = double.Parse(GameMaster.amountToNextLevel, CultureInfo.InvariantCulture);
        double counter = double.Parse(GameMaster.levelCounter, CultureInfo.InvariantCulture);
        levelBar.fillAmount = (float)Math.Min(1, counter / target);
        levelUpBtn.interactable = counter >= target;
        moneyChecker?.Invoke();
    }

    /// <summary>
    /// Short money text for a whole decimal number: "$0", "$999", "$1.23K", "$45.60M".
    /// </summary>
    public string GetNumber(string number)
    {
        int group = Math.Min((number.Length - 1) / 3, suffixes.Length - 1);
        if (group <= 0)
            return "$" + number;
        int whole = number.Length - group * 3;
        return "$" + number.Substring(0, whole) + "." + number.Substring(whole, 2) + suffixes[group];
    }

    /// <summary>
    /// Returns the level-up reward; with apply it also pays it, raises the level and opens rows
    /// whose level is reached. The reward is half the amount the level needed, times multiplier,
    /// and each level needs twice the previous one (GameMaster saves only the current target).
    /// </summary>
    public BigInteger LevelUp(bool apply, int multiplier)
    {
        BigInteger target = new BigInteger(GameMaster.amountToNextLevel, 10);
        BigInteger reward = target / 2 * multiplier;
        if (!apply)
            return reward;

        BigInteger counter = new BigInteger(GameMaster.levelCounter, 10) - target;
        GameMaster.levelCounter = (counter < 0 ? new BigInteger() : counter).ToString();
        GameMaster.amountToNextLevel = (target * 2).ToString();
        GameMaster.level++;
        AddMoney(reward, false);
        LinesCalculator._Instance.CheckAllLines();
        FBManager._Instance.LogAchievedLevelEvent(GameMaster.level.ToString());
        AmplitudeLogEvent("level_up", new Dictionary<string, object>() { { "level", GameMaster.level } });
        GameMaster._Instance.Save();
        RatingManager._Instance.CheckRating();
        return reward;
    }

    /// <summary>The level-up panel's claim buttons: 1 for the normal reward, 2 for the doubled one.</summary>
    public void ClaimLevelUp(int multiplier)
    {
        LevelUp(true, multiplier);
        WindowManager._Instance.CloseLevelUpPanel();
    }

    public void AmplitudeLogEvent(string eventName, Dictionary<string, object> properties = null)
    {
        if (properties == null)
            Amplitude.Instance.logEvent(eventName);
        else
            Amplitude.Instance.logEvent(eventName, properties);
    }

    public void ScheduleCustom(TimeSpan delay, int id, string title, string body)
    {
        NotificationManager.Cancel(id);
        NotificationManager.SendCustom(new NotificationParams { Id = id, Delay = delay, Title = title, Message = body, SmallIcon = NotificationIcon.Bell, SmallIconColor = Color.white });
    }

    public void TenjinConnect()
    {
        Tenjin.getInstance(tenjinApiKey).Connect();
    }

    /// <summary>Saves the moment the player leaves, so the offline earnings on return are measured from it.</summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            SaveLeaveTime();
    }

    void OnApplicationQuit()
    {
        SaveLeaveTime();
    }

    void SaveLeaveTime()
    {
        GameMaster.currentTime = DateTime.Now;
        GameMaster._Instance.Save();
    }
}
