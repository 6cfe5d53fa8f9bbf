/*
 * Every enable snaps the object to startScale and springs it to endScale with an elastic ease
 * after delayTime, over playTime seconds.
 */
using UnityEngine;

public class ScaleOnEnable : MonoBehaviour
{
    public float delayTime, playTime;
    public Vector3 startScale, endScale;
    void OnEnable()
    {
        transform.localScale = startScale;
        Go.to(transform, playTime, new GoTweenConfig().scale(endScale, false).setEaseType(GoEaseType.ElasticOut).setDelay(delayTime));
    }
}
