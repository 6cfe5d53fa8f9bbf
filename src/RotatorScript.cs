/*
 * Plays a Go tween on each shot. The object rotates around z from startRot by rotMeasure times
 * bulletTouchCount, optionally moving to x = posMeasure, and ping-pongs iterationCount times. Each
 * call first kills running tweens and snaps back to the start pose, so rapid shots restart the
 * motion rather than stacking.
 */
using UnityEngine;

public class RotatorScript : AnimationClass
{
    public Vector2 startPos = Vector2.zero;
    public float rotMeasure, posMeasure;
    public float delay, speed;
    public GoEaseType ease = GoEaseType.Punch;
    public int iterationCount = 1;
    public bool hipFire;
    public float startRot;
    public override void StartShoot(float bulletTouchCount)
    {
        // Without hipFire the angle is fixed. For example, with startRot 0 and rotMeasure 10 the
        // target is 10 degrees whatever the count; with hipFire on, a count of 3 targets 30.
        if(!hipFire)
            bulletTouchCount = 1;
        Go.killAllTweensWithTarget(transform);
        transform.localEulerAngles = new Vector3(0, 0, startRot);
        transform.localPosition = startPos;
        // A posMeasure of 0 means rotation only, leaving the position at startPos.
        if (posMeasure == 0)
        {
            Go.to(transform, speed, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, startRot + (rotMeasure * bulletTouchCount)), false).setIterations(iterationCount, GoLoopType.PingPong).setDelay(delay).setEaseType(ease));
        }
        else
        {
            // In this branch the gun also slides along x, with the position's z forced to 0.
            Go.to(transform, speed, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, startRot + (rotMeasure * bulletTouchCount)), false).localPosition(new Vector3(posMeasure, startPos.y, 0), false).setIterations(iterationCount, GoLoopType.PingPong).setDelay(delay).setEaseType(ease));
        }
    }
}
