/*
 * Fires repeatedly while enabled. Update accumulates frame time and, each time timer seconds have
 * passed (0.4 by default), resets the count and replays the shoot animation from its start along
 * with the particle. The Animator is fetched on each enable; without one, only the particle plays.
 */
using UnityEngine;

public class Subscribe_Bazooka : MonoBehaviour
{
    public ParticleSystem shootParticle;
    Animator anim = new Animator();
    public float timer = 0.4f;
    float tmpTimer = 0;
    void OnEnable()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        tmpTimer += Time.deltaTime;
        if (tmpTimer >= timer)
        {
            tmpTimer = 0;
            Shoot();
        }
    }

    public void Shoot()
    {
        if (anim)
        {
            anim.Play("Bazooka_Shoot", -1, 0);
        }
        shootParticle.Play(true);
    }
}
