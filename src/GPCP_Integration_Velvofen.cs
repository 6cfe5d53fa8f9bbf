/*
 * Connects a cross-promotion manager to a Unity scene. Awake stores the instance, creates empty
 * placement lists and initializes the manager with a delegate. When the delegate's SdkReady fires,
 * CreatePlacements requests one fullscreen and one square-video placement by name and keeps
 * whichever are returned. ShowFullScreenVideo and OnSquareVideoCall look placements up by those
 * same names, so they do nothing before CreatePlacements has run. Showing a square video fills the
 * panel's texts, rewires its click, then a coroutine prepares the clip, scales the panel in and
 * starts video and audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;

public class GPCP_Integration_Velvofen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points to the last instance that awoke.
    /// </summary>
    public static GPCP_Integration_Velvofen _Instance;

    public GPCManager crosspromo;

    private GPCP_Integration_Velvofen_Delegate myDelegate;

    private List<GPCPlacement> myNativePlacements;
    private List<GPCPlacement> myFullscreenPlacements;
    private List<GPCPlacement> mySquareVideoPlacements;

    public Button squareGroup;
    public TextMeshProUGUI squareTitle;
    public TextMeshProUGUI squareAppName;
    public TextMeshProUGUI squareButton;
    public VideoPlayer squareVideo;

    private void Awake()
    {
        _Instance = this;

        // The lists exist before Init, so a ready callback that adds placements never finds them
        // null.
        myNativePlacements = new List<GPCPlacement>();
        myFullscreenPlacements = new List<GPCPlacement>();
        mySquareVideoPlacements = new List<GPCPlacement>();

        GPCLogs.SetLevel(GPCLogs.LogLevel.INFO);

        GPCP_Integration_Velvofen_Delegate gpcDelegate = new GPCP_Integration_Velvofen_Delegate(this);

        int frequency = 0;
        int pacing = 0;
        bool testMode = false;

        // The A/B flag picks the frequency, pacing and test-mode values given to Init; with the
        // flag true, Init receives 25, 26 and false.
        if (ABTest_3_Save._Instance.TEST_ON_OR_OFF)
        {
            testMode = false;
            frequency = 25;
            pacing = 26;
        }
        else
        {
            testMode = true;
            frequency = 71;
            pacing = 31;  
        }

        // The delegate's SdkReady later calls back into CreatePlacements.
        crosspromo.Init(gpcDelegate, frequency, pacing, testMode);
    }

    public void CreatePlacements()
    {
        string[] fullscreenPlacementsList = {"gamestart" };

        string[] squareVideoPlacementsList = {"homescreen_square"};

        for (int i = 0; i < fullscreenPlacementsList.Length; i++)
        {
            string lPlacement = fullscreenPlacementsList[i];
            GPCPlacement newPlacement = crosspromo.CreateFullscreenPlacement(lPlacement);
            // A null result is skipped, so a list can stay empty and the matching show method then
            // does nothing.
            if (newPlacement != null)
            {
                myFullscreenPlacements.Add(newPlacement);
            }
        }

        for (int i = 0; i < squareVideoPlacementsList.Length; i++)
        {
            string lPlacement = squareVideoPlacementsList[i];
            GPCPlacement newPlacement = crosspromo.CreateSquareVideoPlacement(lPlacement);
            if (newPlacement != null)
            {
                mySquareVideoPlacements.Add(newPlacement);
            }
        }
    }

    public void ShowFullScreenVideo()
    {
        for (int i = 0; i < myFullscreenPlacements.Count; i++)
        {
            // The name must match the one used in CreatePlacements, and only the first match is
            // shown.
            if (myFullscreenPlacements[i].GetName().Equals("gamestart"))
            {
                crosspromo.ShowInterstitial(myFullscreenPlacements[i]);
                return;
            }
        }
    }

    public void OnSquareVideoCall()
    {
        for (int i = 0; i < mySquareVideoPlacements.Count; i++)
        {
            if (mySquareVideoPlacements[i].GetName().Equals("homescreen_square"))
            {
                ShowSquareVideo(mySquareVideoPlacements[i]);
                return;
            }
        }
    }

    public void CloseSquareVideo()
    {
        squareGroup.gameObject.SetActive(false);
    }

    private void ShowSquareVideo(GPCPlacement squarePlacement)
    {
        GPCPlacement.SquareInfos squareInfos = crosspromo.GetSquareVideoInfos(squarePlacement);

        // Without infos nothing changes on screen.
        if (squareInfos == null)
        {
            return;
        }

        squareTitle.text = squareInfos.title;
        squareAppName.text = squareInfos.app_name;
        squareButton.text = squareInfos.button;

        // Clearing first stops clicks from also firing handlers added by earlier shows.
        squareGroup.onClick.RemoveAllListeners();
        squareGroup.onClick.AddListener(delegate{crosspromo.HandleVideoClick(squareInfos);});

        StartCoroutine(PlayVideo(squareInfos));
    }

    private IEnumerator PlayVideo(GPCPlacement.SquareInfos squareInfos)
    {
        RawImage image = squareVideo.GetComponent<RawImage>();
        AudioSource audioSource = squareVideo.GetComponent<AudioSource>();

        // Audio track 0 plays through the AudioSource on the video object.
        squareVideo.EnableAudioTrack(0, true);
        squareVideo.SetTargetAudioSource(0, audioSource);

        squareVideo.url = squareInfos.video_url;
        squareVideo.Prepare();

        squareGroup.gameObject.SetActive(true);

        // Any running tween on the panel is stopped and its scale reset to zero, so the pop-in
        // always starts from nothing.
        Go.killAllTweensWithTarget(squareGroup.transform);
        squareGroup.transform.localScale = Vector3.zero;

        // Waits one frame at a time, and stops waiting if the player has been destroyed.
        while (squareVideo != null && !squareVideo.isPrepared)
        {
            yield return null;
        }

        Go.to(squareGroup.transform, 0.3f, new GoTweenConfig()
               .scale(1)
               .setEaseType(GoEaseType.BackOut));

        // The scale tween has already started, but a destroyed player leaves nothing to play.
        if (squareVideo == null)
        {
            yield break;
        }

        image.texture = squareVideo.texture;
        image.color = Color.white;

        squareVideo.Play();

        audioSource.Play();
    }
}
