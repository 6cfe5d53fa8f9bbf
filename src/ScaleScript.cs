/*
 * On each shot, cancels running tweens, resets to startScale and tweens to endScale over speed
 * seconds after delay. It ping-pongs iterationCount times with the chosen ease, Punch by default.
 */
using UnityEngine;

public class ScaleScript : AnimationClass
{
    public Vector3 startScale, endScale;
    public float delay, speed;
    public GoEaseType ease = GoEaseType.Punch;
    public int iterationCount = 1;
    public override void StartShoot(float bulletTouchCount)
    {
        Go.killAllTweensWithTarget(transform);
        transform.localScale = startScale;
        Go.to(transform, speed, new GoTweenConfig().scale(endScale, false).setDelay(delay).setIterations(iterationCount, GoLoopType.PingPong).setEaseType(ease));
    }
}
