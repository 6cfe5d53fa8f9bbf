/*
 * Bobs the object vertically around the local position captured in Awake, offset by sin(Time.time
 * × speed) × measure. For example, measure 1 swings ±1 unit, and speed 1 completes a cycle in
 * about 6.28 seconds.
 */
using UnityEngine;

public class SineMovement : MonoBehaviour
{
    public float speed = 1, measure = 1;
    private Vector3 startPos;

    private void Awake()
    {
        startPos = transform.localPosition;
    }

    private void Update()
    {
        transform.localPosition = new Vector3(startPos.x, startPos.y + (Mathf.Sin(Time.time * speed) * measure), startPos.z);
    }
}
