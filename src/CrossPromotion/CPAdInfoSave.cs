/*
 * Flattens an ad array for saving into two dictionaries keyed by ad id: one holds display counts
 * and the other first-display dates. Dictionary.Add throws if two ads share an id.
 */
using System.Collections.Generic;

namespace CrossPromotion
{
    public static class CPAdInfoSave
    {
        public static void SaveDataDictionaryFromAds(CPAd[] ads, out Dictionary<int, int> adDisplayNumbers, out Dictionary<int, string> adFirstDisplayCycle)
        {
            adDisplayNumbers = new Dictionary<int, int>();
            adFirstDisplayCycle = new Dictionary<int, string>();

            int count = ads.Length;

            for(int i = 0; i < count; i++)
            {
                adDisplayNumbers.Add(ads[i].Id, ads[i].DisplayNumber);
                adFirstDisplayCycle.Add(ads[i].Id, ads[i].FirstDisplayDate);
            }
        }
    }
}
