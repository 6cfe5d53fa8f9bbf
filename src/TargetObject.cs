/*
 * Holds per-target tuning values and records the object's starting sprite as mainSprite on Awake.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class TargetObject : MonoBehaviour
{
    public int targetNum;
    public int multiplier = 1;
    public int weight = 1;
    public ParticleSystem explodeParticle;

    public Sprite mainSprite;

    void Awake()
    {
        //assign the initial sprite as main sprite
        mainSprite = GetComponent<SpriteRenderer>().sprite;
    }
}
