/*
 * On each enable, shows the lock image unless the store reports this track as purchased.
 */
using UnityEngine;

using UnityEngine.UI;

public class PurchasableTrack : MonoBehaviour
{
    public DirtTrackinConstants.RaceTrack TrackName;
    public Image LockImage;

	private void OnEnable()
	{
		RefreshState();
	}

	private void RefreshState()
	{
		bool hasPurchasedTrack = StoreManagerBase.HasPurchasedTrack(TrackName);
		LockImage.gameObject.SetActive(! hasPurchasedTrack);
	}
	
	
}
