/*
 * Runs a repeating burst on a timer, and every tick fires and tweens the holder's rotation. For
 * ticks 1–19, ticks come 0.1 s apart, each aiming this transform's angle plus a step. On tick 20
 * the holder eases back to 10 degrees over 1 s, the count resets, and the next tick waits a full
 * second.
 */
using UnityEngine;

public class Subscribe_M60 : MonoBehaviour
{
    public GameObject holder;
    public ParticleSystem shootParticle, bokehParticle;
    private float timer = 1;
    private float tmpTimer = 0;
    Animator anim = new Animator();
    private int count = 0;
    /// <summary>
    /// Starts true, so the bokeh plays on the first fast tick of each burst and is re-armed when
    /// the burst ends.
    /// </summary>
    bool bokeh = true;
    void OnEnable()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        tmpTimer += Time.deltaTime;
        if (tmpTimer >= timer)
        {
            count++;
            // The reset tick still falls through to Shoot below, so it fires too.
            if (count >= 20)
            {
                ChangeRot(new Vector3(0, 0, 10), 1f, GoEaseType.BackOut);
                count = 0;
                timer = 1f;
                bokeh = true;
            }
            else
            {
                if(bokeh)
                {
                    bokehParticle.Play();
                    bokeh = false;
                }
                // The step is count + 10 clamped to 10–20. Count 1 gives 11, count 9 gives 19, and
                // count 10 or more gives 20.
                ChangeRot(transform.localEulerAngles + new Vector3(0, 0, Mathf.Clamp(count + 10, 10, 20)), 0.1f, GoEaseType.Linear);
                timer = 0.1f;
            }
            tmpTimer = 0;
            Shoot();
        }
    }

    void ChangeRot(Vector3 _rot, float _timer, GoEaseType _ease = GoEaseType.BackOut)
    {
        Go.to(holder.transform, _timer, new GoTweenConfig().localEulerAngles(_rot, false).setEaseType(_ease));
    }

    public void Shoot()
    {
        if (anim)
        {
            anim.Play("M60_Shoot", -1, 0);
        }
        shootParticle.Play(true);
    }
}
