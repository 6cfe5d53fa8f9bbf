/*
 * Keeps the game's progress and flags in static fields shared across scenes and saves them to one
 * binary file under Application.persistentDataPath. Awake keeps a single instance alive across
 * scene loads, writes a first save when none exists, loads it, and then restores defaults the
 * loaded data may lack. Save copies every static into a PlayerData and serializes it with
 * BinaryFormatter, and Load copies them back one by one. A new persisted value therefore needs a
 * matching field in PlayerData plus a line in both Save and Load.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

public class GameMaster : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves.
    /// </summary>
    public static GameMaster _Instance;

    /// <summary>
    /// Money and the level counters are kept as decimal strings. LineController parses money back
    /// with new BigInteger(money, 10), so this must stay a base-10 number; Awake turns an empty
    /// string into "0".
    /// </summary>
    public static string money = "0";
    public static int level;
    public static string levelCounter = "0";
    public static string amountToNextLevel = "80";

    public static int tutLevel = 0;
    public static bool vibration = true;
    public static bool GDPRAnswer = false;
    public static bool pushAsked = false;
    /// <summary>
    /// Keyed by line number, the same keys as levelsInfo. LineController reads
    /// prestigeLevel[lineNumber] on every paying shot, so every line needs an entry.
    /// </summary>
    public static Dictionary<int, int> prestigeLevel = new Dictionary<int, int>();
    public static bool notifIsEnable = false;
    public static bool ABTestSet = false;
    public static string ABTestMode = "normal";
    public static float easyMultiplyer = 1;
    public static float normalMultiplyer = 1;
    public static float hardMultiplyer = 1;
    public static float defaultMultiplyer = 1;
    public static int amplitudeLogger = 0;

    public static bool manager = false;
    public static System.DateTime currentTime = System.DateTime.Now;
    public static bool isFurry = false;
    public static bool isDoubleFurry = false;
    public static bool isDoubleCoin = false;
    public static bool isDoubleCoin15min = false;
    public static bool isNoReload = false;
    public static bool isDoubleNoReload = false;
    public static bool isAllShot = false;
    public static bool isDoubleAllShot = false;
    public static bool isNucleared = false;
    public static bool isDoubleNucleared = false;
    public static bool noAds = false;

    /// <summary>
    /// Per-line upgrade levels keyed by line number, starting from 0.
    /// </summary>
    public static Dictionary<int, LineClass> levelsInfo = new Dictionary<int, LineClass>();

    /// <summary>
    /// Appended directly to persistentDataPath, which is why it starts with a slash.
    /// </summary>
    string fileName = "/idleGun.dat";

    public static bool tenjinEvent = false;
    public static int rvCount = 0;

    //rating system
    public static int rateQuestionCount = 0;
    public static System.DateTime lastSessionDate;
    public static bool isRated = false;
    public static int gameLaunchCount = 0;
    public static int interstitialCount = 0;
    public static int subWindowShowCount = 0;

    public static System.DateTime firstStartTime;
    public static System.DateTime doubleCoinTimer;
    public static System.DateTime powerUpModeTimer;

    public static List<string> achieved = new List<string>();
    public static List<string> retryToAchieve = new List<string>();
    public static System.DateTime lastRateQuestion;
    private bool saving;

    /// <summary>
    /// Returns false only when Unity reports no reachability at all. Any carrier or local network
    /// counts as connected, even if no request would succeed.
    /// </summary>
    public bool CheckConnection() {
        bool status = false;
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            return status;
        }
        return true;
    }

    void Awake() {
        // The first instance survives scene loads. A duplicate destroys itself and returns before
        // loading, so the file is read and the launch count raised only once per run.
        if (_Instance == null) {
            DontDestroyOnLoad(gameObject);
            _Instance = this;
        } else if (_Instance != this) {
            Destroy(gameObject);
            return;
        }

        // On first run, the first-start time and the tenjinEvent flag are set before Save, so they
        // are written into the new file that Load reads back below.
        if (!IsFileExists()) {
            tenjinEvent = true;
            firstStartTime = DateTime.Now;
            Save();
        }

        Load();
        // Only raised in memory here. The new count reaches the file on the next Save.
        gameLaunchCount++;

        // A level of 0 means the value was never set, so play starts at level 1.
        if(level == 0) {
            level = 1;
        }

        if(levelsInfo.Count == 0) {
            levelsInfo.Add(0, new LineClass());
            levelsInfo[0].rateLevel = 1;
            levelsInfo[0].reloadLevel = 1;
            levelsInfo[0].earningLevel = 1;
        }

        if (money.Length == 0) {
            money = "0";
        }
        // While no rating question has been counted, the rating timer restarts at each launch.
        if(rateQuestionCount == 0) {
            lastRateQuestion = DateTime.Now;
        }

        // A null or empty prestige table gets an entry of 1 for keys 0 to Count-1. For example,
        // three lines give {0:1, 1:1, 2:1}. This assumes levelsInfo keys run from 0 without gaps.
        if (prestigeLevel == null) {
            prestigeLevel = new Dictionary<int, int>();

            for(int i = 0; i < levelsInfo.Count; i++) {
                prestigeLevel[i] = 1;
            }
        }
        else {
            if(prestigeLevel.Count == 0) {
                for(int i = 0; i < levelsInfo.Count; i++) {
                    prestigeLevel[i] = 1;
                }
            }
        }
    }

    public void Save() {
        if (saving) {
            return;
        }

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create replaces any existing save, so each Save rewrites the whole file.
        FileStream file = File.Create(Application.persistentDataPath + fileName);

        PlayerData data = new PlayerData();
        data.money = money;
        data.level = level;
        data.rvCount = rvCount;
        data.levelCounter = levelCounter;
        data.amountToNextLevel = amountToNextLevel;
        // The live dictionaries are handed over as they are and written in their state at
        // Serialize time.
        data.levelsInfo = levelsInfo;
        data.currentTime = currentTime;
        data.doubleCoinTimer = doubleCoinTimer;
        // The power-up timer is stored under the field name furryModeTimer, and Load reads it back
        // from that same name.
        data.furryModeTimer = powerUpModeTimer;
        data.isFurry = isFurry;
        data.isDoubleFurry = isDoubleFurry;
        data.isDoubleCoin = isDoubleCoin;
        data.isDoubleCoin15min = isDoubleCoin15min;
        data.tutLevel = tutLevel;
        data.isNoReload = isNoReload;
        data.isDoubleNoReload = isDoubleNoReload;
        data.isAllShot = isAllShot;
        data.isDoubleAllShot = isDoubleAllShot;
        data.vibration = vibration;
        data.GDPRAnswer = GDPRAnswer;
        data.ABTestSet = ABTestSet;
        data.ABTestMode = ABTestMode;
        data.easyMultiplyer = easyMultiplyer;
        data.normalMultiplyer = normalMultiplyer;
        data.hardMultiplyer = hardMultiplyer;
        data.defaultMultiplyer = defaultMultiplyer;
        data.amplitudeLogger = amplitudeLogger;
        data.pushAsked = pushAsked;
        data.isNucleared = isNucleared;
        data.isDoubleNucleared = isDoubleNucleared;
        data.firstStartTime = firstStartTime;
        data.tenjinEvent = tenjinEvent;
        data.rateQuestionCount = rateQuestionCount;
        data.isRated = isRated;
        data.lastRateQuestion = lastRateQuestion;
        data.prestigeLevel = prestigeLevel;
        data.notifIsEnable = notifIsEnable;
        data.lastSessionDate = lastSessionDate;
        data.gameLaunchCount = gameLaunchCount;
        data.interstitialCount = interstitialCount;
        data.subWindowShowCount = subWindowShowCount;
        data.manager = manager;

        bf.Serialize(file, data);
        file.Close();
        saving = false;
    }

    public bool IsFileExists() {
        if (File.Exists(Application.persistentDataPath + fileName)) {
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Without a file, nothing changes and the statics keep their initial values.
    /// </summary>
    public void Load() {
        if (File.Exists(Application.persistentDataPath + fileName)) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Open);
            PlayerData data;
            try {
                data = (PlayerData)bf.Deserialize(file);
            } catch (Exception) {
                // A corrupt save, or one of another format, is left for the next Save to replace.
                return;
            } finally {
                // Runs on both the success and failure paths, so the file handle is released even
                // when the return in catch is taken.
                file.Close();
            }

            money = data.money;
            level = data.level;
            rvCount = data.rvCount;
            levelCounter = data.levelCounter;
            amountToNextLevel = data.amountToNextLevel;
            // Replaces the dictionaries with the deserialized instances. prestigeLevel may come
            // back null, which Awake handles after Load.
            levelsInfo = data.levelsInfo;
            currentTime = data.currentTime;
            doubleCoinTimer = data.doubleCoinTimer;
            powerUpModeTimer = data.furryModeTimer;
            isFurry = data.isFurry;
            isDoubleFurry = data.isDoubleFurry;
            isDoubleCoin = data.isDoubleCoin;
            isDoubleCoin15min = data.isDoubleCoin15min;
            tutLevel = data.tutLevel;
            isDoubleAllShot = data.isDoubleAllShot;
            isAllShot = data.isAllShot;
            isDoubleNoReload = data.isDoubleNoReload;
            isNoReload = data.isNoReload;
            vibration = data.vibration;
            GDPRAnswer = data.GDPRAnswer;
            ABTestSet = data.ABTestSet;
            ABTestMode = data.ABTestMode;
            easyMultiplyer = data.easyMultiplyer;
            normalMultiplyer = data.normalMultiplyer;
            hardMultiplyer = data.hardMultiplyer;
            defaultMultiplyer = data.defaultMultiplyer;
            amplitudeLogger = data.amplitudeLogger;
            pushAsked = data.pushAsked;
            isNucleared = data.isNucleared;
            isDoubleNucleared = data.isDoubleNucleared;
            firstStartTime = data.firstStartTime;
            tenjinEvent = data.tenjinEvent;
            rateQuestionCount = data.rateQuestionCount;
            isRated = data.isRated;
            lastRateQuestion = data.lastRateQuestion;
            prestigeLevel = data.prestigeLevel;
            notifIsEnable = data.notifIsEnable;
            lastSessionDate = data.lastSessionDate;
            gameLaunchCount = data.gameLaunchCount;
            interstitialCount = data.interstitialCount;
            subWindowShowCount = data.subWindowShowCount;
            manager = data.manager;
        }
    }
}

/// <summary>
/// Snapshot of GameMaster's statics written by BinaryFormatter. On load, field values come from the
/// stream rather than from these initializers, since deserialization does not run them. Field names
/// and types make up the file format, so renaming one affects reading existing saves.
/// </summary>
[Serializable]
class PlayerData {
    public string money;
    public int level;
    public int rvCount;
    public string levelCounter = "0";
    public string amountToNextLevel = "0";
    public DateTime currentTime = System.DateTime.Now;
    public float easyMultiplyer = 1;
    public float normalMultiplyer = 1;
    public float hardMultiplyer = 1;
    public float defaultMultiplyer = 1;
    public System.DateTime lastSessionDate;

    public Dictionary<int, int> prestigeLevel = new Dictionary<int, int>();
    public Dictionary<int, LineClass> levelsInfo = new Dictionary<int, LineClass>();

    public System.DateTime firstStartTime;
    public System.DateTime doubleCoinTimer;
    public System.DateTime furryModeTimer;

    public bool isFurry;
    public bool isDoubleFurry;
    public bool isDoubleCoin;
    public bool isDoubleCoin15min;
    public bool isNoReload;
    public bool isDoubleNoReload;
    public bool isAllShot;
    public bool isDoubleAllShot;
    public bool isNucleared;
    public bool isDoubleNucleared;
    public bool manager;
    public int tutLevel;
    public bool vibration;
    public bool GDPRAnswer;
    public bool ABTestSet;
    public string ABTestMode;
    public int amplitudeLogger;
    public bool pushAsked;

    public bool tenjinEvent;

    public int rateQuestionCount;
    public bool isRated;
    public DateTime lastRateQuestion;

    public bool notifIsEnable;
    public int gameLaunchCount;
    public int interstitialCount;
    public int subWindowShowCount;
}
