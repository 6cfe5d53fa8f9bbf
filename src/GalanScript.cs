/*
 * Moves the object in local space from startPos to endPos on each StartShoot, ping-ponging
 * iterationCount times after delay, with speed as the tween duration.
 */
using UnityEngine;

public class GalanScript : AnimationClass
{
	public GoEaseType ease = GoEaseType.BackIn;
	public int iterationCount = 1;
	public Vector2 startPos, endPos;
	public float delay, speed;
	public override void StartShoot(float bulletTouchCount)
	{
		Go.killAllTweensWithTarget(transform);
		transform.localPosition = startPos;
		Go.to(transform, speed, new GoTweenConfig().localPosition(endPos).setDelay(delay).setIterations(iterationCount, GoLoopType.PingPong).setEaseType(ease));
	}
}
