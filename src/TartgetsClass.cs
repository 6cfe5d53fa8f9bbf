using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace belnoVex
{
    /// <summary>
    /// A row's targets: shows each hit's earning, explodes the front target once a magazine has hit
    /// it, and brings up the next one, picked by weight. A bonus offer rides on the next target to
    /// come up; when that target explodes the offer button shows.
    /// </summary>
    public class TartgetsClass : MonoBehaviour
    {
        public List<TargetObject> targets;
        public GameObject frontTarget;
        public EarningTextAnim earningAnim;
        public TextMeshPro earningTxt;
        public Sprite vipSprite;

        int hits;
        bool carriesOffer;

        void Start()
        {
            NextTarget(0);
        }

        public void Hited(int shotsAtOnce, int bulletCount, float reloadTime, string earningText, bool show)
        {
            if (show && !earningAnim.onExplode)
            {
                earningTxt.text = earningText;
                earningAnim.OnHitAnimation();
            }

            hits++;
            if (hits < bulletCount)
                return;

            hits = 0;
            frontTarget.GetComponent<TargetObject>().explodeParticle.Play();
            if (show)
                earningAnim.OnExplodeAnimation();
            if (carriesOffer)
            {
                PowerUpsHandler._Instance.ShowPowerUpButton();
                PowerUpsHandler._Instance.allowToCount = true;
            }
            NextTarget(reloadTime);
        }

        /// <summary>Subscribers shoot at the VIP look of every target.</summary>
        public void VIPTargetsProcess()
        {
            foreach (TargetObject target in targets)
            {
                target.mainSprite = vipSprite;
                if (target.gameObject != frontTarget || !carriesOffer)
                    target.GetComponent<SpriteRenderer>().sprite = vipSprite;
            }
        }

        void NextTarget(float comeUpTime)
        {
            int roll = Random.Range(0, targets.Sum(t => t.weight));
            TargetObject next = targets.First(t => (roll -= t.weight) < 0);
            foreach (TargetObject target in targets)
                target.gameObject.SetActive(target == next);
            frontTarget = next.gameObject;

            Sprite sprite = PowerUpsHandler._Instance.CheckTargetSprite(next);
            carriesOffer = sprite != next.mainSprite;
            next.GetComponent<SpriteRenderer>().sprite = sprite;

            Go.killAllTweensWithTarget(frontTarget.transform);
            frontTarget.transform.localScale = Vector3.zero;
            Go.to(frontTarget.transform, Mathf.Max(comeUpTime, 0.01f), new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut));
        }
    }
}
