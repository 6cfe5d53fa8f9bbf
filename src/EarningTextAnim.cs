/*
 * Plays two pop-up animations on the earning text's transform with Go tweens. A hit pops the text
 * to a random scale, tilt and offset, then shrinks it back to zero. An explosion chains three
 * tweens through completion callbacks: grow to scale 90, rise to y 50, then shrink.
 */
using UnityEngine;public class EarningTextAnim : MonoBehaviour
{
	public bool onExplode;
	public void OnHitAnimation()
	{
		// Killing running tweens first lets a new hit restart the animation without two tweens
		// writing the same transform.
		Go.killAllTweensWithTarget(transform);
		transform.localScale = Vector3.zero;
		transform.localPosition = new Vector2(-20, -20);
		transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(-20f, 20f));
		// Integer Random.Range gives a scale from 60 to 74.
		Go.to(transform, 0.4f, new GoTweenConfig().scale(Random.Range(60, 75)).localPosition(new Vector2(Random.Range(-95f, -70f), Random.Range(-78f, 26))).setEaseType(GoEaseType.ElasticOut).onComplete(OnCompleteShowParticle));
	}
	public void OnCompleteShowParticle(object obj)
	{
		Go.to(transform, 0.2f, new GoTweenConfig().scale(0f).setDelay(0.2f).setEaseType(GoEaseType.SineIn));
	}
	public void OnExplodeAnimation()
	{
		onExplode = true;
		Go.killAllTweensWithTarget(transform);
		transform.localScale = Vector3.zero;
		transform.localPosition = new Vector2(-20, 20);
		transform.localEulerAngles = new Vector3(0f, 0f, 0);
		Go.to(transform, 0.2f, new GoTweenConfig().scale(90).setEaseType(GoEaseType.BackInOut).onComplete(OnCompleteExplodeFirst));
	}
	public void OnCompleteExplodeFirst(object obj)
	{
		Go.to(transform, 0.3f, new GoTweenConfig().localPosition(new Vector2(-20, 50)).setEaseType(GoEaseType.SineInOut).onComplete(OnCompleteExplodeSecond));
	}
	public void OnCompleteExplodeSecond(object obj)
	{
		Go.to(transform, 0.3f, new GoTweenConfig().scale(0).setEaseType(GoEaseType.BackOut));
		// onExplode clears as soon as the shrink tween starts, not when it ends.
		onExplode = false;
	}
}
