/*
 * Full-screen interstitial: plays the video, makes the whole object a click target that reports a
 * click, and tracks an impression at once. When ReadVideo invokes the delegate it was given,
 * SetAllButton shows the mute button and raises a flag. Update turns that flag into a single timer
 * coroutine, so the close button appears timeBeforeCloseBtn seconds later and destroys the object
 * when pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;

namespace CrossPromotion
{
	public class InterDisplayer : AdsController
	{
		[SerializeField]
		private Button closeBtn;

		[SerializeField]
		private Button muteButton;

		[SerializeField]
		private VideoPlayer videoPlayer;

		/// <summary>
		/// Seconds between Update seeing the flag and the close button appearing.
		/// </summary>
		private float timeBeforeCloseBtn = 5;
		private bool withEndCard;

		private bool soundEnabled = true;
		private bool checkForCloseBtn = false;

		private void Update()
		{
			// The flag is cleared in the same frame, so only one timer starts per raise.
			if (checkForCloseBtn)
			{
				StartCoroutine(LaunchTimer());
				checkForCloseBtn = false;
			}
		}

		public void Init(CPDisplayInterstitial assetsInfos, bool withEndCard = false)
		{
			this.withEndCard = withEndCard;

			StartCoroutine(ReadVideo(videoPlayer, 
				assetsInfos.Path, 
				true, 
				delegate { 
					SetAllButton();
				}));
			SetButtons(delegate { assetsInfos.TrackClick(); });
			assetsInfos.TrackImpression();
		}

		private void SetButtons(UnityEngine.Events.UnityAction action)
		{
			Button btn = gameObject.GetComponent<Button>();
			if (btn == null)
			{
				btn = gameObject.AddComponent<Button>();
			}
			btn.onClick.AddListener(action);
		}

		System.Collections.IEnumerator LaunchTimer()
		{
			yield return new WaitForSeconds(timeBeforeCloseBtn);
			CPLog.Log("Showing CloseBtn", CPLog.LogLevel.INFO);
			closeBtn.gameObject.SetActive(true);
			closeBtn.onClick.AddListener(delegate { CloseInter(); });
		}

		void ManageSound()
		{
			// Toggles the mute: with sound on it mutes audio track 0 and sets soundEnabled to
			// false, and the next press unmutes it.
			bool mute = soundEnabled;
			videoPlayer.SetDirectAudioMute(0, mute);
			soundEnabled = !mute;
			string status = soundEnabled ? "enabled" : "disabled";
			CPLog.Log("Inter Sound " + status.ToString(), CPLog.LogLevel.INFO);
		}

		void SetAllButton()
		{
			checkForCloseBtn = true;
			ShowMuteButton();
		}

		private void ShowMuteButton()
		{
			muteButton.gameObject.SetActive(true);
			muteButton.onClick.AddListener(delegate { ManageSound(); });
		}

		private void CloseInter()
		{
			Destroy(gameObject);
		}
	}
}
