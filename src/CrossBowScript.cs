/*
 * Redraws the bowstring every frame as a line through the top, middle and bottom holders.
 */
using UnityEngine;

/// <summary>
/// Cross bow script.
/// </summary>
public class CrossBowScript : MonoBehaviour
{
    public LineRenderer lr;

    public Transform topHolder, bottomHolder, middleHolder;

    void Update()
    {
        // Indices 0 to 2 require lr to have at least three positions.
        lr.SetPosition(0, topHolder.position);
        lr.SetPosition(1, middleHolder.position);
        lr.SetPosition(2, bottomHolder.position);
    }
}
