/*
 * Shows a timed power-up button that pops in, pulses its core and disappears after secondsToRemove
 * unless tapped. Its active state is mirrored in PowerUpsHandler.buttonShows.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerUpButton : MonoBehaviour
{
    public float secondsToRemove = 10;
    float tmp;
    public Image fillImage;

    public GameObject core;

    public GameObject videoButton;

    private void OnEnable()
    {
        ShowButton();
    }

    void OnDisable()
    {
        PowerUpsHandler._Instance.buttonShows = false;
    }

    /// <summary>
    /// Completion callback that resets the core's scale and queues another punch tween that calls
    /// back here, forming an endless pulse until the tweens are killed.
    /// </summary>
    public void OnCompleteScale(object obj)
    {
        core.transform.localScale = Vector3.one;
        Go.to(core.transform, 1, new GoTweenConfig().scale(1.2f).setDelay(0.2f).onComplete(new System.Action<AbstractGoTween>(OnCompleteScale)).setEaseType(GoEaseType.ElasticPunch));
    }

    public void OnTap()
    {
        // With a connection the button closes; without one, the countdown restarts from full.
        if (AdvertisementManager._Instance.CheckConnection())
        {
            Clear();
        }
        else
        {
            tmp = secondsToRemove;
        }
    }

    public void ShowButton()
    {

        PowerUpsHandler._Instance.buttonShows = true;

        tmp = secondsToRemove;
        fillImage.fillAmount = 1;
        transform.localScale = Vector3.zero;
        Go.to(transform, 0.4f, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));

        // Kills any running pulse first, so re-showing the button does not stack loops.
        Go.killAllTweensWithTarget(core.transform);
        core.transform.localScale = Vector3.zero;
        Go.to(core.transform, 0.4f, new GoTweenConfig().scale(1f).setDelay(0.2f).onComplete(new System.Action<AbstractGoTween>(OnCompleteScale)).setEaseType(GoEaseType.BackOut));

        if (PurchaseHandler._Instance.IsVIPMember())
        {
            // VIP members never see the video option.
            videoButton.SetActive(false);
        }
    }

    public void Clear()
    {
        // Tweens are killed before deactivating, so the pulse loop stops.
        Go.killAllTweensWithTarget(core.transform);
        Go.killAllTweensWithTarget(transform);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        tmp -= Time.deltaTime;
        // The fill shows the remaining fraction: with 10 seconds, 4 seconds in gives 0.6.
        fillImage.fillAmount = tmp / secondsToRemove;
        if (tmp <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
