using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

namespace CrossPromotion
{
    /// <summary>
    /// A parent class used to cache certain functions that are used both for banners
    /// and interstitials
    /// </summary>
    public abstract class AdsController : MonoBehaviour
    {
        [SerializeField]
        protected Text title = null;

        /// <summary>
        /// Change the campaign text
        /// </summary>
        /// <param name="zoneText">The UI Text</param>
        /// <param name="content">The string to set as content</param>
        protected void ChangeText(Text zoneText, string content)
        {
            // A missing Text field is skipped.
            if (zoneText != null)
            {
                zoneText.text = content;
            }
        }

        /// <summary>
        /// Retrieves the sources needed for video play
        /// </summary>
        /// <param name="videoPlayer">The video component</param>
        /// <param name="source">The audio source</param>
        /// <param name="image">The raw image</param>
        protected void RetrieveSources(VideoPlayer videoPlayer, out AudioSource source, out RawImage image)
        {
            // Existing components are reused and only added when absent, so repeated calls never
            // stack duplicates.
            if ((source = videoPlayer.GetComponent<AudioSource>()) == null)
            {
                source = videoPlayer.gameObject.AddComponent<AudioSource>();
            }

            if ((image = videoPlayer.GetComponent<RawImage>()) == null)
            {
                image = videoPlayer.gameObject.AddComponent<RawImage>();
            }
        }

        /// <summary>
        /// Assign an audio to the video
        /// </summary>
        /// <param name="videoPlayer">The video component</param>
        /// <param name="source">The audio component</param>
        /// <param name="withSound">Wheter mute or not</param>
        protected void AssignAudio(VideoPlayer videoPlayer, AudioSource source, bool withSound)
        {
            videoPlayer.EnableAudioTrack(0, withSound);
            videoPlayer.SetTargetAudioSource(0, source);
        }

        /// <summary>
        /// Prepare and play a stored video
        /// </summary>
        /// <param name="videoPlayer">The video component</param>
        /// <param name="path">The location of the video</param>
        /// <param name="withSound">Whether mute or not</param>
        /// <param name="actionForInter">What functionality depends on the video playing</param>
        /// <returns>The instructions</returns>
        protected IEnumerator ReadVideo(VideoPlayer videoPlayer, string path, bool withSound, UnityAction actionForInter)
        {
            // A missing file ends the coroutine without touching the player or invoking the
            // callback.
            if (!CPFileManager.CheckFile(path))
            {
                yield break;
            }

            AudioSource audioSource;
            RawImage image;
            RetrieveSources(videoPlayer, out audioSource, out image);
            // Audio is routed before Prepare because track settings take effect when the player
            // prepares.
            AssignAudio(videoPlayer, audioSource, withSound);
            videoPlayer.url = path;
            videoPlayer.Prepare();

            // Preparation is asynchronous, so this polls once per frame until the texture exists.
            // A destroyed player also ends the wait, and the coroutine.
            while (videoPlayer != null && !videoPlayer.isPrepared)
            {
                yield return null;
            }
            if (videoPlayer == null)
            {
                yield break;
            }

            // The callback runs after preparation ends, before the texture is shown and playback
            // starts.
            actionForInter?.Invoke();

            image.texture = videoPlayer.texture;
            // White removes any tint, so the video shows with its own colours.
            image.color = Color.white;
            videoPlayer.Play();

            if (withSound)
            {
                audioSource.Play();
            }
        }
    }
}
