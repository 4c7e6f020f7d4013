/*
 * Holds which paid tracks are owned as static flags that every store manager shares, mirrored to
 * PlayerPrefs. Each protected setter writes 1 or 0 under its own key as soon as it is set, and
 * Awake reads the four keys back. Platform subclasses set the flags when the store reports
 * purchases.
 */
using UnityEngine;

public class StoreManagerBase : MonoBehaviour
{	
	private static bool _hasPurchasedTheClip;
	private static bool _hasPurchasedSniperSpeedway;
	private static bool _hasPurchasedCushionPushinRaceway;
	private static bool _hasPurchasedSlideJobCity;

	public static bool HasPurchasedTheClip
	{
		get { return _hasPurchasedTheClip; }
		protected set
		{
			_hasPurchasedTheClip = value;
			PlayerPrefs.SetInt("HasPurchasedTheClipKey", (_hasPurchasedTheClip ? 1 : 0));
		}
	}
	public static bool HasPurchasedSniperSpeedway
	{
		get { return _hasPurchasedSniperSpeedway; }
		protected set
		{
			_hasPurchasedSniperSpeedway = value;
			PlayerPrefs.SetInt("HasPurchasedSniperSpeedwayKey", (_hasPurchasedSniperSpeedway ? 1 : 0));
		}
	}
	public static bool HasPurchasedCushionPushinRaceway
	{
		get { return _hasPurchasedCushionPushinRaceway; }
		protected set
		{
			_hasPurchasedCushionPushinRaceway = value;
			PlayerPrefs.SetInt("HasPurchasedCushionPushinRacewayKey", (_hasPurchasedCushionPushinRaceway ? 1 : 0));
		}
	}
	public static bool HasPurchasedSlideJobCity
	{
		get { return _hasPurchasedSlideJobCity; }
		protected set
		{
			_hasPurchasedSlideJobCity = value;
			PlayerPrefs.SetInt("HasPurchasedSlideJobCityKey", (_hasPurchasedSlideJobCity ? 1 : 0));
		}
	}

	protected virtual void Awake()
	{
		// A missing key reads as 0, so a track stays unowned until a purchase sets it; only the
		// value 1 counts as owned.
		_hasPurchasedTheClip = (PlayerPrefs.GetInt("HasPurchasedTheClipKey", 0) == 1 ? true : false);
		_hasPurchasedSniperSpeedway = (PlayerPrefs.GetInt("HasPurchasedSniperSpeedwayKey", 0) == 1 ? true : false);
		_hasPurchasedCushionPushinRaceway = (PlayerPrefs.GetInt("HasPurchasedCushionPushinRacewayKey", 0) == 1 ? true : false);
		_hasPurchasedSlideJobCity = (PlayerPrefs.GetInt("HasPurchasedSlideJobCityKey", 0) == 1 ? true : false);
	}

	public static bool HasPurchasedTrack(DirtTrackinConstants.RaceTrack track)
	{
		switch(track)
		{
			case DirtTrackinConstants.RaceTrack.TheClip:
				return HasPurchasedTheClip;
			case DirtTrackinConstants.RaceTrack.SniperSpeedway:
				return HasPurchasedSniperSpeedway;
			case DirtTrackinConstants.RaceTrack.CushionPushinRaceway:
				return HasPurchasedCushionPushinRaceway;
			case DirtTrackinConstants.RaceTrack.SlideJobCity:
				return HasPurchasedSlideJobCity;
			// Tracks other than these four have no purchase flag and always count as owned.
			default:
				return true;
		}
	}
}
