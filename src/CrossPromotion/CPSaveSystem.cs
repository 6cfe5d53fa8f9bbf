/*
 * Keeps cross-promotion state between sessions as one JSON file, CPData.save, in a hidden folder
 * under Unity's persistent data path. SaveCPData gathers a CPSaveData snapshot from the ads, file
 * and JSON managers and writes it with Newtonsoft.Json. LoadCPData reads the file back into the
 * shared static savedData, which CrossPromotionKit reads for the saved UDID. CacheDirectory makes
 * sure the folder exists before anything is written.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace CrossPromotion
{

    public static class CPSaveSystem
    {
        public static readonly string CPCachePath = Application.persistentDataPath + "/.CPAssets/";

        /// <summary>
        /// Set only by LoadCPData. A missing file leaves it untouched, and an empty or unreadable
        /// file sets it to null.
        /// </summary>
        public static CPSaveData savedData = null;

        [System.Serializable]
        public class CPSaveData
        {
            public Dictionary<int, int> AdsDisplayNumbers;
            public Dictionary<int, string> AdsFirstDisplayCycle;
            public Dictionary<string, string> AssetLastModified;
            public string LastJSON;
            /// <summary>
            /// Holds the campaign's retrieval date from the ads manager, not the moment the file
            /// was written.
            /// </summary>
            public string LastJSONSavedDate;
            public int JSONAppId;
            /// <summary>
            /// Filled with the server enum's name, for example "PREPROD".
            /// </summary>
            public string JSONEnvironment;
            public Dictionary<string, int> SelectedAdsForFormat;
            public string UDID;

            public CPSaveData(Dictionary<int, int> displayNumbers, Dictionary<int, string> firstDisplayCycle, Dictionary<string, string> lastModified, 
                string lastJSON, string lastJSONSavedDate, int jsonAppId, string jsonEnvironment, Dictionary<string, int> selectedAdsForFormat, string udid)
            {
                AdsDisplayNumbers = displayNumbers;
                AdsFirstDisplayCycle = firstDisplayCycle;
                AssetLastModified = lastModified;
                LastJSON = lastJSON;
                LastJSONSavedDate = lastJSONSavedDate;
                JSONAppId = jsonAppId;
                JSONEnvironment = jsonEnvironment;
                SelectedAdsForFormat = selectedAdsForFormat;
                UDID = udid;
            }
        }

        public static void SaveCPData(CPAdsManager adsInstance, CPFileManager fileInstance, CPJSONManager jsonInstance, int appId, string appEnvironment, string udid)
        {
            // FileStream cannot create a file in a missing folder, so the folder is made first.
            CacheDirectory();

            // Built before the file is opened, so a save that fails here leaves the last one whole.
            CPSaveData savedData = CreateSave(adsInstance, fileInstance,jsonInstance, appId, appEnvironment, udid);

            // FileMode.Create truncates any earlier save, so the file is replaced, never appended
            // to.
            FileStream fileStream = new FileStream(CPCachePath + "CPData.save", FileMode.Create);
            StreamWriter writer = new StreamWriter(fileStream);

            writer.Write(JsonConvert.SerializeObject(savedData));
            writer.Close();
        }

        public static void LoadCPData()
        {
            if (File.Exists(CPCachePath + "CPData.save"))
            {
                FileStream fileStream = new FileStream(CPCachePath + "CPData.save", FileMode.Open);
                CPSaveData savedData = null;
                // A zero-length file is not parsed, and savedData ends up null.
                if (fileStream.Length > 0)
                {
                    StreamReader reader = new StreamReader(fileStream);
                    try
                    {
                        // Only JSON errors are caught here. The result stays null and loading goes
                        // on without saved data.
                        savedData = JsonConvert.DeserializeObject<CPSaveData>(reader.ReadToEnd());
                    }
                    catch (JsonException)
                    {
                        CPLog.Log("Saved data could not be read", CPLog.LogLevel.INFO);
                    }
                }

                fileStream.Close();
                CPSaveSystem.savedData =  savedData;
            }
            else
            {
                CPLog.Log("There is no file data yet", CPLog.LogLevel.INFO);
            }
        }

        private static CPSaveData CreateSave(CPAdsManager adsInstance, CPFileManager fileInstance, CPJSONManager jsonInstance, int appId, string appEnvironment, string udid)
        {
            Dictionary<int, int> adDisplays;
            Dictionary<int, string> firstCycle;
            // Fills the two int-keyed dictionaries that CPSaveData stores as AdsDisplayNumbers and
            // AdsFirstDisplayCycle.
            CPAdInfoSave.SaveDataDictionaryFromAds(adsInstance.Campaign.Ads, out adDisplays, out firstCycle);

                return new CPSaveData(adDisplays, firstCycle, fileInstance.AssetsTimeStamp, jsonInstance.JSONSource, 
                    adsInstance.Campaign.CampaignRetrievalDate, appId, appEnvironment, adsInstance.SelectedAds, udid);
        }


        public static DirectoryInfo CacheDirectory()
        {
            DirectoryInfo directory = new DirectoryInfo(CPCachePath);
            if (!directory.Exists)
            {
                directory.Create();
                // This is logged at level ALL, so it shows only while CPLog's level is ALL.
                CPLog.Log("Cache directory does not exists, Creating it", CPLog.LogLevel.ALL);
            }
            return directory;
        }
    }

}
