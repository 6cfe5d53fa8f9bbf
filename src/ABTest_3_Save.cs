using UnityEngine;

/// <summary>
/// The third A/B test: its switch turns on the test tools (cheats, UA buttons) and the live cross-promotion settings.
/// </summary>
public class ABTest_3_Save : MonoBehaviour
{
    public static ABTest_3_Save _Instance;

    public bool TEST_ON_OR_OFF;

    void Awake()
    {
        _Instance = this;
    }
}
