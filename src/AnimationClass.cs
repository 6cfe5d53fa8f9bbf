using UnityEngine;

/// <summary>
/// A gun part that animates on each shot; Gun.GunShot starts every one of them.
/// </summary>
public abstract class AnimationClass : MonoBehaviour
{
    public abstract void StartShoot(float bulletTouchCount);
}
