/*
 * Exposes two effect triggers. Shoot plays the shot particle. HatParticle plays a second particle
 * and sets the target image to a random sprite; integer Random.Range excludes its upper bound, so
 * any index is valid, but the list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Subscribe_Laser : MonoBehaviour
{
    public ParticleSystem shootParticle;
    public ParticleSystem hatParticle;
    public List<Sprite> sprites;
    public Image target;

    public void Shoot()
    {
        shootParticle.Play(true);
    }
    public void HatParticle()
    {
        hatParticle.Play(true);
        target.sprite = sprites[Random.Range(0, sprites.Count)];
    }
}
