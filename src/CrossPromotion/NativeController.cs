/*
 * Fills a native ad view with the app name and the cached image, routes clicks to the ad's click
 * tracking, and records an impression when initialised.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CrossPromotion
{
	public class NativeController : AdsController
	{
		[SerializeField]
		private Image nativeImg;

		[SerializeField]
		private Button providedBtn;

		public void Init(CPDisplayNative assetInfos)
		{
			ChangeText(title, assetInfos.AppName);
			LoadTextureFromFile(assetInfos.Path);
			SetButtons(delegate { assetInfos.TrackClick(); });
			assetInfos.TrackImpression();
		}


		private void SetButtons(UnityEngine.Events.UnityAction action)
		{
			// The assigned button wins over a button on the image; RemoveAllListeners means a
			// repeated Init leaves just one click handler.
			if (providedBtn != null)
			{
				providedBtn.onClick.RemoveAllListeners();
				providedBtn.onClick.AddListener(action);
				return;
			}

			Button btn = nativeImg.gameObject.GetComponent<Button>();
			if (btn == null)
			{
				btn = nativeImg.gameObject.AddComponent<Button>();
			}
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(action);
		}

		private void LoadTextureFromFile(string path)
		{
			// A missing file leaves the current sprite unchanged without logging anything.
			if (!CPFileManager.CheckFile(path))
			{
				return;
			}

			// LoadImage resizes the 0×0 texture to the image's size; the sprite spans the whole
			// texture with a centred pivot.
			Texture2D texture = new Texture2D(0, 0);
			texture.LoadImage(System.IO.File.ReadAllBytes(path));
			nativeImg.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}
}
