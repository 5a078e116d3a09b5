using UnityEngine;

public class WMNativeBridge : MonoBehaviour
{
    public WMNativeBridge()
    {
    }

    /// <summary>
    /// Only logs. No native setup happens here.
    /// </summary>
    public static void initialize()
    {
        Debug.Log("[WMNativeBridge](init) - ANDROID");
        Debug.Log("END INIT");
    }

    /// <summary>
    /// Always false, so callers never see device music or a call in progress.
    /// </summary>
    public static bool checkDeviceMusicPlaying()
    {
        return false;
    }

    public static bool checkDevicePhoneCall()
    {
        return false;
    }
}
