/*
 * Models one cross-promotion ad: its impression and click links per placement, its display capping
 * counters, priority, store id and media, and a callback handed in at construction. Display
 * counting runs in cycles. AddDisplay stamps the cycle start on the first display, and
 * ResetDisplayCycle clears both the count and the date. MediaReady passes this ad to the callback
 * once its media is ready.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace CrossPromotion
{
    /// <summary>
    /// Fixed pair of tracking URLs for one placement; only the constructor sets them.
    /// </summary>
    public class CPAdPlacementLinks
    {
        public string ImpressionLink { get; private set; }
        public string ClickLink { get; private set; }

        public CPAdPlacementLinks(string impression, string click)
        {
            ImpressionLink = impression;
            ClickLink = click;
        }
    }

    public class CPAd
    {
        private AdMediaReady Callback;

        public int Id { get; private set; }
        public Dictionary<string, CPAdPlacementLinks> Placements { get; private set; }
        public CPAdFormat Format { get; private set; }
        public int CappingLimit { get; private set; }
        public int DisplayNumber { get; private set; }
        public string FirstDisplayDate { get; private set; }
        public int Priority { get; private set; }
        public string StoreId { get; private set; }

        public CPMedia AdMedia { get; private set; }

        public CPAd(int id, Dictionary<string, CPAdPlacementLinks> placements, CPAdFormat format, int cappingLimit,
            int displayNumber, string firstDisplayDate, int priority, string storeId, AdMediaReady callback)
        {
            Id = id;
            Placements = placements;
            Format = format;
            CappingLimit = cappingLimit;
            DisplayNumber = displayNumber;
            FirstDisplayDate = firstDisplayDate;
            Priority = priority;
            StoreId = storeId;
            Callback = callback;
        }
        public void SetMedia(CPMedia media)
        {
            AdMedia = media;
        }
        public void AddDisplay()
        {
            // The date is stamped only while the count is zero, so it marks the first display of
            // the current cycle. From 0, one call sets the date to now and the count to 1; a
            // second call only raises the count to 2.
            if (DisplayNumber == 0) { FirstDisplayDate = CPDateHandler.CurrentDate(); }
                DisplayNumber++;
        }
        public void ResetDisplayCycle()
        {
            DisplayNumber = 0;
            FirstDisplayDate = CPDateHandler.MinValueDate();
        }
        /// <summary>
        /// Looks up the links by placement key. An unknown key is logged and returns null, so
        /// callers must handle null.
        /// </summary>
        public CPAdPlacementLinks LinksForPlacement(string placement)
        {
            if (Placements.ContainsKey(placement))
            {
                return Placements[placement];
            }
            else
            {
                CPLog.LogError("Placement : " + placement + " is unknown, unable to return corresponding tracking links");
                return null;
            }
        }
        public void MediaReady()
        {
            Callback.Invoke(this);
        }
    }
}
