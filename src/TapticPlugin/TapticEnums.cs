/*
 * Haptic impact strengths and notification feedback kinds, each numbered 0 to 2.
 */
namespace TapticPlugin
{
    public enum ImpactFeedback
    {
        Light = 0,
        Midium = 1,
        Heavy = 2,
    }

    public enum NotificationFeedback
    {
        Success = 0,
        Warning = 1,
        Error = 2,
    }
}
