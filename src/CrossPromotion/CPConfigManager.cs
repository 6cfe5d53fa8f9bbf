/*
 * Chooses which ad of a format to show and decides when display caps and the cached JSON have
 * expired. SelectAdByPriority filters the campaign to one format and starts a new display cycle
 * for all of them when every one is capped. It then finds the best priority among uncapped ads,
 * which is the lowest number, and picks one uncapped ad of that priority at random. The date
 * checks delegate to CPDateHandler.HoursDifferenceWithNow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CrossPromotion
{
	public class CPConfigManager : MonoBehaviour
	{
		public CPAd SelectAdByPriority(CPAd[] ads, CPAdFormat format)
		{
			var formatAds = GetAdsForFormat(ads, format);
			// Must run before the priority search, because it can reset caps and so let an
			// all-capped format still yield an ad.
			CheckFormatBlockingCapping(formatAds);
			var priorityAds = GetEligiblesAds(formatAds, 
				GetHighestPriorityAvailable(formatAds));
			if (priorityAds.Length > 0)
			{
				// Random.Range with ints excludes the upper bound, so with 3 candidates the index
				// is 0, 1 or 2.
				return (priorityAds[RandomIndexForRange(priorityAds.Length)]);
			}
			CPLog.LogWarning("Unable to select an Ad, There is no eligible ads for format " + format);
			return null;
		}

		/// <summary>
		/// If no ad in the array is under its limit, which includes an empty array, each ad's
		/// display cycle is reset.
		/// </summary>
		public void CheckFormatBlockingCapping(CPAd[] adsToCheck)
		{
			bool capped = true;
			for (int i = 0; i < adsToCheck.Length; i++)
			{
				if (IsCapped(adsToCheck[i]) == false)
				{
					capped = false;
					break;
				}
			}

			if (capped)
			{
				for (int i = 0; i < adsToCheck.Length; i++)
				{
					adsToCheck[i].ResetDisplayCycle();
				}
			}
		}

		/// <summary>
		/// Resets each ad for which HoursDifferenceWithNow reports true for its first display date
		/// and the given duration, however many times the ad was shown.
		/// </summary>
		public void CheckCapping(CPAd[] adsToCheck, int cappingDuration)
		{
			for (int i = 0; i < adsToCheck.Length; i++)
			{
				if (AdNeedReset(adsToCheck[i].FirstDisplayDate, cappingDuration))
				{
					adsToCheck[i].ResetDisplayCycle();
				}
			}
		}

		public bool CheckJSONRefresh(string JSONDate, int cacheDuration)
		{
			return JSONNeedsRefresh(JSONDate, cacheDuration);
		}

		/// <summary>
		/// Keeps only uncapped ads whose priority equals the given value.
		/// </summary>
		private CPAd[] GetEligiblesAds(CPAd[] ads, int priority)
		{
			List<CPAd> removedAds = new List<CPAd>();

			for (int i = 0; i < ads.Length; i++)
			{
				if (ads[i].Priority == priority && !IsCapped(ads[i]))
				{
					removedAds.Add(ads[i]);
				}
			}
			return removedAds.ToArray();
		}

		private CPAd[] GetAdsForFormat(CPAd[] ads, CPAdFormat format)
		{
			List<CPAd> formatAds = new List<CPAd>();

			for (int i = 0; i < ads.Length; i++)
			{
				if (ads[i].Format == format)
				{
					formatAds.Add(ads[i]);
				}
			}
			return formatAds.ToArray();
		}

		private bool AdNeedReset(string adDate, int cappingDuration)
		{
			return CPDateHandler.HoursDifferenceWithNow(adDate, cappingDuration);
		}

		/// <summary>
		/// An ad is capped once it has been shown as many times as its limit: limit 3 with 3
		/// displays is capped, and a limit of 0 is capped from the start.
		/// </summary>
		private bool IsCapped(CPAd targetAd)
		{
			return targetAd.DisplayNumber >= targetAd.CappingLimit;
		}

		/// <summary>
		/// A lower number means higher priority. For example, uncapped 3, capped 1, uncapped 2 sets
		/// res to 3, skips 1, then takes 2. It returns -1 when no ad is uncapped, and
		/// GetEligiblesAds then finds nothing, since it also requires an uncapped ad.
		/// </summary>
		private int GetHighestPriorityAvailable(CPAd[] ads)
		{
			int res = -1;
			for (int i = 0; i < ads.Length; i++)
			{
				if (res == -1 || res > ads[i].Priority)
				{
					if (IsCapped(ads[i]) == false)
					{
						res = ads[i].Priority;
					}
				}
			}
			CPLog.Log("Returning aimed Priority : " + res, CPLog.LogLevel.INFO);
			return res;
		}

		private int RandomIndexForRange(int range)
		{
			return UnityEngine.Random.Range(0, range);
		}

		private bool JSONNeedsRefresh(string JSONDate, int cacheDuration)
		{
			return CPDateHandler.HoursDifferenceWithNow(JSONDate, cacheDuration);
		}
	}
}
