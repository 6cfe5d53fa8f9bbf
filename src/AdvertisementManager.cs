using UnityEngine;

public class AdvertisementManager : MonoBehaviour
{
    public static AdvertisementManager _Instance;

    void Awake()
    {
        _Instance = this;
    }

    public bool CheckConnection()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
