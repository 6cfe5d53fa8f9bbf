/*
 * Sets up a square video ad: plays the cached video, fills in the title, call to action and app
 * name, shows the urgent badge, and picks a mask layout based on whether the title is empty.
 * Clicks on the video, and on the redirection button when one is assigned, go to the ad's click
 * tracking. The impression is tracked once setup finishes, and without a video player nothing is
 * set up or tracked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

namespace CrossPromotion
{
	public class SquareController : AdsController
	{
		[SerializeField]
		private VideoPlayer videoPlayer;

		[SerializeField]
		private Transform notif;

		[SerializeField]
		private Text callToActionTxt;

		[SerializeField]
		private Button redirectionBtn;

		[SerializeField]
		private Text videoTitle;

		[SerializeField]
		private RectTransform videoZone;

		public void Init(CPDisplaySquare assetInfos)
		{
			if (videoPlayer == null)
			{
				return;
			}
			StartCoroutine(ReadVideo(videoPlayer, assetInfos.Path, false, null));
			ChangeText(title, assetInfos.VideoTitle);
			ChangeText(callToActionTxt, assetInfos.CallToAction);
			ChangeText(videoTitle, assetInfos.AppName);
			SetButtons(delegate { assetInfos.TrackClick(); });

			notif.gameObject.SetActive(assetInfos.UrgentStamp);
			// Reads the title component's text after ChangeText has run on it, so the mask follows
			// the new title.
			ChangeSquareMask(title.text);
			assetInfos.TrackImpression();
		}

		private void SetButtons(UnityEngine.Events.UnityAction action)
		{
			Button btn = videoPlayer.gameObject.GetComponent<Button>();
			if (btn == null)
			{
				btn = videoPlayer.gameObject.AddComponent<Button>();
			}
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(action);
			if (redirectionBtn != null)
			{
				redirectionBtn.onClick.RemoveAllListeners();
				redirectionBtn.onClick.AddListener(action);
			}
		}

		/// <summary>
		/// A non-empty title picks mask A at (0, 0), and an empty one picks mask B raised by 30;
		/// the sprite and texture both load from the same Resources path.
		/// </summary>
		private void ChangeSquareMask(string pTitle)
		{
			string version = "";
			if (!pTitle.Equals(""))
			{
				version = "A";
			}
			else
			{
				version = "B";
			}

			Sprite maskSprite = Resources.Load<Sprite>("Sprites/square/mask_square_video_" + version);
			Texture maskTexture = Resources.Load<Texture>("Sprites/square/mask_square_video_" + version);
			videoZone.GetComponent<Image>().sprite = maskSprite;
			videoPlayer.GetComponent<RawImage>().texture = maskTexture;
			videoZone.GetComponent<Image>().SetNativeSize();

			if (version.Equals("B"))
			{
				videoZone.anchoredPosition = new Vector2(0, 30);
			}
			else
			{
				videoZone.anchoredPosition = new Vector2(0, 0);
			}
		}

		/// <summary>
		/// Applies a uniform scale on all three axes; for example, 0.5 halves the square.
		/// </summary>
		private void ScaleSquare(float factor)
		{
			transform.localScale = new Vector3(factor, factor, factor);
		}
	}
}
