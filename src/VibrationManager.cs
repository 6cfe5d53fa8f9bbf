using TapticPlugin;
using UnityEngine;

/// <summary>
/// Sends haptics to the Taptic plug-in while the vibration setting is on.
/// </summary>
public class VibrationManager : MonoBehaviour
{
    public static VibrationManager _instance;

    void Awake()
    {
        _instance = this;
    }

    public void Vibrate(TapticModel model)
    {
        if (!GameMaster.vibration)
            return;

        switch (model)
        {
            case TapticModel.heavy: TapticManager.Impact(ImpactFeedback.Heavy); break;
            case TapticModel.medium: TapticManager.Impact(ImpactFeedback.Midium); break;
            case TapticModel.light: TapticManager.Impact(ImpactFeedback.Light); break;
            case TapticModel.success: TapticManager.Notification(NotificationFeedback.Success); break;
            case TapticModel.warning: TapticManager.Notification(NotificationFeedback.Warning); break;
            case TapticModel.error: TapticManager.Notification(NotificationFeedback.Error); break;
        }
    }
}
