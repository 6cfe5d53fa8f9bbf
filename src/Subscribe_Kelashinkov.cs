/*
 * Runs an automatic fire-and-reload loop. While not reloading, Update fires every
 * timeBetweenShoots seconds, and after magSize shots it calls Reload. Reload tweens the holder
 * back to zero rotation and position, then sets the Animator's reload trigger. Firing resumes only
 * when ReadyToShoot is called, which raises the holder to 40 degrees and y 85 and clears onReload.
 */
using UnityEngine;

public class Subscribe_Kelashinkov : MonoBehaviour
{
    public Animator anim;
    public float timeBetweenShoots = 1.2f;
    public int magSize = 10;
    public float betweenShootAndReload = 0.5f;
    public ParticleSystem shootParticle;
    public GameObject kelashHolder;
    float tmpTimer = 0;
    int tmpBulletShot = 0;

    /// <summary>
    /// Starts true, so nothing fires until a reload cycle has ended with ReadyToShoot.
    /// </summary>
    bool onReload = true;

    /// <summary>
    /// Each enable resets the pose and counters, then begins with a reload delayed by
    /// timeBetweenShoots.
    /// </summary>
    public void OnEnable()
    {
        Go.killAllTweensWithTarget(kelashHolder.transform);
        kelashHolder.transform.localEulerAngles = Vector3.zero;
        kelashHolder.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        tmpTimer = 0;
        tmpBulletShot = 0;
        Reload(timeBetweenShoots);
    }


    void Update()
    {
        if(!onReload)
        {
            tmpTimer += Time.deltaTime;
            if (tmpTimer >= timeBetweenShoots)
            {
                Shoot();
                tmpBulletShot++;
                tmpTimer = 0;
            }
            // With the defaults, the tenth shot lands 12 s into firing; the holder then starts
            // lowering after a 0.5 s delay.
            if (tmpBulletShot >= magSize)
            {
                Reload(betweenShootAndReload);
                tmpTimer = 0;
                tmpBulletShot = 0;
            }
        }

        // These keys act at any time, even mid-reload, and do not touch the shot counter.
        if(Input.GetKeyDown(KeyCode.B))
        {
            Shoot();
        }

        if(Input.GetKeyDown(KeyCode.N))
        {
            Reload(0);
        }
    }

    public void Shoot()
    {
        if (anim)
        {
            anim.Play("Kelashinkov_Shoot", -1, 0);
        }
        shootParticle.Play(true);
    }

    public void Reload(float delayTime)
    {
        onReload = true;
        Go.killAllTweensWithTarget(kelashHolder.transform);
        Go.to(kelashHolder.transform, 0.7f, new GoTweenConfig().localEulerAngles(Vector3.zero, false).setDelay(delayTime).anchoredPosition(new Vector2(0, 0), false).setEaseType(GoEaseType.BackOut).onComplete(AfterReload));
    }

    /// <summary>
    /// The object parameter matches the callback shape onComplete expects.
    /// </summary>
    public void AfterReload(object obj)
    {
        anim.SetTrigger("reload");
    }

    public void ReadyToShoot()
    {
        Go.killAllTweensWithTarget(kelashHolder.transform);
        Go.to(kelashHolder.transform, 1, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, 40), false).anchoredPosition(new Vector2(0, 85), false).setEaseType(GoEaseType.BackOut));
        onReload = false;
    }
}
