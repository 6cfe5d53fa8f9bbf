/*
 * Tweens the sprite's color from startColor to endColor on each StartShoot, ping-ponging
 * iterationCount times after delay; the tween drives MainColor, whose setter pushes every value to
 * the SpriteRenderer.
 */
using UnityEngine;public class ColorScript : AnimationClass{ public GoEaseType ease = GoEaseType.BackIn; public int iterationCount = 1; public Color startColor; public Color endColor; SpriteRenderer sp;public float delay; public float speed; Color mainColor; public Color MainColor{ get => mainColor; set => sp.color = (mainColor = value); }
	void Awake()
	{
		sp = GetComponent<SpriteRenderer>();
		mainColor = sp.color;
	}
	public override void StartShoot(float bulletTouchCount)
	{
		// Stops any earlier color tween on this script so a restarted shot does not overlap a
		// running one.
		Go.killAllTweensWithTarget(this);
		MainColor = startColor; Go.to(this, speed, new GoTweenConfig().colorProp("MainColor", endColor, false).setDelay(delay).setIterations(iterationCount, GoLoopType.PingPong).setEaseType(ease));
	}
}
