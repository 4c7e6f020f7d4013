// Stand-in for the InternetReachabilityVerifier plug-in (plain: the net counts as verified once it has started).
using UnityEngine;

/// <summary>
/// The device's internet check. There is no captive-portal check to make here, so the status
/// turns from PendingVerification to NetVerified when the component starts, raising the event.
/// </summary>
public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { PendingVerification, NetVerified }

    public delegate void StatusChangedDelegate(Status newStatus);

    public event StatusChangedDelegate statusChangedDelegate;

    public static InternetReachabilityVerifier Instance { get; private set; }

    public Status status { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        status = Status.NetVerified;
        if (statusChangedDelegate != null)
        {
            statusChangedDelegate(status);
        }
    }
}
