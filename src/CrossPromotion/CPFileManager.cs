/*
 * Downloads ad assets into a local cache folder and tells each media object where its file is.
 * LoadSavedData must run before any download, because the Last-Modified strings it restores are
 * looked up per asset and sent as If-Modified-Since. A 304 reply keeps the cached file, while any
 * other success rewrites the file and records the new date. Failed requests are retried without
 * limit, with a growing delay, and static helpers check, write and read the cached files.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace CrossPromotion
{
	public class CPFileManager : MonoBehaviour
	{
		public void LoadSavedData()
		{
			if (CPSaveSystem.savedData != null)
			{
				AssetsTimeStamp = CPSaveSystem.savedData.AssetLastModified;
			}
			else
			{
				AssetsTimeStamp = new Dictionary<string, string>();
			}
		}
		public void LoadAsset(CPMedia media)
		{
			Load(new AssetInfos(media.Url, media.Type, media.SetPath, GetAssetLastDLDate(media.Url)));
		}

		/// <summary>
		/// Keys are "date_" plus the cache path and values are Last-Modified header strings;
		/// RefreshTimeStamps replaces the whole map.
		/// </summary>
		public Dictionary<string, string> AssetsTimeStamp { get; private set; }
		public void RefreshTimeStamps(Dictionary<string, string> newDic)
		{
			AssetsTimeStamp = newDic;
		}

		private class AssetInfos
		{
			public AssetInfos(string url, MediaType type, DownloadDelegate callback, string lastDownload)
			{
				AssetUrl = url;
				Type = type;
				Callback = callback;
				LastDownload = lastDownload;
			}
			public string AssetUrl { get; private set; }
			public MediaType Type { get; private set; }
			public string LastDownload { get; private set; }
			public DownloadDelegate Callback { get; private set; }
			/// <summary>
			/// Counts failures across retries, since the same AssetInfos object is passed back to
			/// Load each time.
			/// </summary>
			public int Attempts = 0;
		}
		private delegate void DownloadDelegate(string assetPath);

		/// <summary>
		/// A missing key or an unparseable value, including a null stored when no Last-Modified
		/// came back, gives DateTime.MinValue.
		/// </summary>
		private System.DateTime GetURLDateTime(string assetUrl)
		{
			string filePath = FilePathFromUrl(assetUrl);
			string dateKey = "date_" + filePath;
			if (AssetsTimeStamp.ContainsKey(dateKey))
			{
				System.DateTime result;
				if (System.DateTime.TryParse(AssetsTimeStamp[dateKey], null, System.Globalization.DateTimeStyles.AdjustToUniversal, out result))
				{
					return result;
				}
			}
			return System.DateTime.MinValue;
		}

		private string GetAssetLastDLDate(string assetUrl)
		{
			// "r" is the RFC1123 pattern that HTTP dates use; with no stored date this is
			// MinValue, far in the past, so a conditional request returns the full file.
			return GetURLDateTime(assetUrl).ToString("r");
		}

		private void SetAssetLastDLDate(string assetUrl, string lastChangeDate)
		{
			string filePath = FilePathFromUrl(assetUrl);
			string dateKey = "date_" + filePath;
			// Remove then Add overwrites any earlier date for the same cache file.
			if (AssetsTimeStamp.ContainsKey(dateKey))
			{
				AssetsTimeStamp.Remove(dateKey);
			}
			AssetsTimeStamp.Add(dateKey, lastChangeDate);
		}

		private void Load(AssetInfos infos)
		{
			StartCoroutine(DownloadAsset(infos));
		}

		IEnumerator DownloadAsset(AssetInfos infos)
		{
			string filePath = FilePathFromUrl(infos.AssetUrl);
			UnityWebRequest request = GetRequestType(infos);

			yield return request.SendWebRequest();
			// A 304 also arrives here with no error and is told apart in HandleRequestSuccess.
			if (request.error == null || request.error.Equals(""))
			{
				HandleRequestSuccess(infos, filePath, request);
				request.Dispose();
			}
			else
			{
				request.Dispose();
				CPLog.LogWarning("Download request failed, will try again in " + (infos.Attempts * 2) + " seconds");
				infos.Attempts++;
				// The wait comes after the increment: the first failure waits 2 s, the second 4 s,
				// and the nth 2n s, with no upper bound on attempts.
				yield return new WaitForSeconds(infos.Attempts * 2);
				// Starts a fresh coroutine with the same infos, and yield break ends this one.
				Load(infos);
				yield break;
			}
		}

		private void HandleRequestSuccess(AssetInfos infos, string filePath, UnityWebRequest request)
		{
			if(request.responseCode != 304) // 304 is not modified : we don't need to update file
			{
				// Without Last-Modified no date is kept, and the next request asks for the whole file.
				string lastModified;
				request.GetResponseHeaders().TryGetValue("Last-Modified", out lastModified);
				SetAssetLastDLDate(infos.AssetUrl, lastModified);
				CacheData(filePath, request.downloadHandler.data);
			}
			else
			{
				CPLog.Log("File " + filePath + " didn't change, we'll use the cached one", CPLog.LogLevel.INFO);
			}
			// The callback gets the cache path in both branches, so the media learns the path
			// whether the file was rewritten or reused.
			infos.Callback(filePath);
		}

		private static UnityWebRequest GetRequestType(AssetInfos infos)
		{
			UnityWebRequest request;
			// Video uses a plain GET and other media a texture request; either way the cached
			// bytes come from downloadHandler.data.
			if (infos.Type == MediaType.media_video)
			{
				request = UnityWebRequest.Get(infos.AssetUrl);
			}
			else
			{
				request = UnityWebRequestTexture.GetTexture(infos.AssetUrl);
			}
			// This header is what lets the server answer 304 when the asset is unchanged.
			request.SetRequestHeader("If-Modified-Since", infos.LastDownload);
			request.redirectLimit = 1;
			request.disposeDownloadHandlerOnDispose = true;
			request.chunkedTransfer = true;

			return request;
		}

		public static bool CheckFile(string fileName)
		{
			return File.Exists(fileName);
		}

		public static void CacheData(string fileName, byte[] data)
		{
			if (CheckFile(fileName))
			{
				CPLog.Log("Replacing already cached file " + fileName, CPLog.LogLevel.INFO);
			}
			else
			{
				CPLog.Log("Caching file " + fileName, CPLog.LogLevel.INFO);
			}
			// WriteAllBytes overwrites an existing file in full.
			File.WriteAllBytes(fileName, data);
		}

		/// <summary>
		/// Returns false and leaves the texture untouched when the file is absent.
		/// </summary>
		public static bool LoadImage(Texture2D texture, string filename)
		{
			bool isLoaded = CheckFile(filename);
			if (isLoaded)
			{
				texture.LoadImage(File.ReadAllBytes(filename));
				CPLog.Log("Load Image with file " + filename, CPLog.LogLevel.INFO);
			}
			else
			{
				CPLog.LogWarning("Inexistant file " + filename + ". Unable to LoadImage");
			}
			return isLoaded;
		}

		public static string FilePathFromUrl(string url)
		{
			// Only the URL's last segment is kept, so two URLs ending in "ad.png" share one cache
			// file and one timestamp key, CPCachePath + "ad.png".
			string fileName = Path.GetFileName(url);
			CPSaveSystem.CacheDirectory();
			return CPSaveSystem.CPCachePath + fileName;
		}
	}
}
