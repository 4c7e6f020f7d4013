/*
 * Wraps the InternetReachabilityVerifier on the same object in a persistent singleton and turns
 * its status changes into a warning popup. Awake caches the verifier before OnEnable subscribes to
 * it. IsNetVerified lets other code check the current status directly.
 */
using UnityEngine;

[RequireComponent(typeof(InternetReachabilityVerifier))]
public class InternetTester : MonoBehaviour
{
    static InternetTester _instance;
    public static InternetTester Instance
    {
        get { return _instance; }
    }	

    public InternetReachabilityVerifier InternetReachabilityVerifier { get; set; }
	
    void Awake()
	{
		_instance = this;

		DontDestroyOnLoad(gameObject);

        InternetReachabilityVerifier = GetComponent<InternetReachabilityVerifier>();
	}	
	
	void OnEnable()
	{
		// Relies on Awake having already cached the verifier; Unity runs Awake before OnEnable.
		InternetReachabilityVerifier.statusChangedDelegate += NetStatusChanged;
	}	

    public bool IsNetVerified()
    {
        return InternetReachabilityVerifier.status == global::InternetReachabilityVerifier.Status.NetVerified;
    }
	
    void NetStatusChanged(InternetReachabilityVerifier.Status newStatus)
    {
        // For some reason this fires as soon as we load the scene and before the UIController has loaded.
        if (UIController.Instance == null)
        {
            return;
        }

        Debug.Log("InternetReachabilityVerifier.Status: " + newStatus);

        // Any status other than NetVerified shows the no-internet popup, and NetVerified hides it
        // again, so the popup follows the latest status.
        if (newStatus != global::InternetReachabilityVerifier.Status.NetVerified)
        {
            UIController.Instance.ShowWarningPopup(true, "Something went wrong.", "No internet. Try again later.", DirtTrackinConstants.ButtonStateOption.Ok);
        }
        else
        {
            UIController.Instance.ShowWarningPopup(false, string.Empty, string.Empty, DirtTrackinConstants.ButtonStateOption.Ok);
        }
    }
}
