/*
 * Shows the end-of-race career popup with one of three message pairs: career complete, next series
 * unlocked, or series failed. Each public method fills in both texts, picks the car image for the
 * current career car type, and then shows the background. The close button hides the background
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndOfRaceCareerUI : MonoBehaviour
{
	public Image   BGImage;
	public Button  CloseButton;
	public Text    TitleText;
	public Text    Message1Text;
	public Text    Message2Text;
	public Image   CarTypeImage;
	public Sprite  LateModeSprite;
	public Sprite  ModifiedSprite;
	public Sprite  StreetStockSprite;

	/// <summary>
	/// Fixed message texts; each public method puts one pair into Message1Text and Message2Text.
	/// </summary>
	private string _finishedFirst 			  = "You've finished first - well done.";
	private string _unlockedNewSeries 		  = "You've unlocked a new series. Good luck! ";
	private string _betterLuckNextTime 		  = "Better luck next time.";
	private string _needToFinishText  		  = "You need to finish in first place to go to the next phase!";
	private string _finishedCareerMode        = "Career mode complete!";
	private string _checkGarageForUnlockedFeature = "You've unlocked a new feature. Check out the Garage to customise your car!";


	void OnEnable() {
		CloseButton.onClick.AddListener(OnCloseButtonClicked);
	}

	void OnDisable() {
		CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
	}

	private void OnCloseButtonClicked() {
		Show(false);
	}

	private void Show(bool state) {
		// Only the background object is toggled, so this component stays enabled and its close
		// listener stays registered.
		BGImage.gameObject.SetActive(state);
	}

	public void ShowUltimateUnlock() {
		Message1Text.text = _finishedCareerMode;
		Message2Text.text = _checkGarageForUnlockedFeature;
		SetCarTypeImage();
		Show(true);
		Debug.Log("You completed career mode -unlock cool thing here.");
	}

	public void ShowYouUnlockedNextSeries() {
		Message1Text.text = _finishedFirst;
		Message2Text.text = _unlockedNewSeries;
		SetCarTypeImage();
		Show(true);
		Debug.Log("Show UI here that you finished series and ready to start a new one.");
	}

	public void ShowYouFailedThisSeries() {
		Message1Text.text = _needToFinishText;
		Message2Text.text = _betterLuckNextTime;
		SetCarTypeImage();
		Show(true);
		Debug.Log("Show UI here that you failed this series - try again.");
	}

	void SetCarTypeImage() {

		// A car type not listed here keeps whatever sprite was shown last.
		switch (CareerModeManager.Instance.GetCurrentCarType()) {
			case DirtTrackinConstants.CarType.LateModel:
			CarTypeImage.sprite = LateModeSprite;
				break;
			case DirtTrackinConstants.CarType.Modified:
				CarTypeImage.sprite = ModifiedSprite;
				break;
			case DirtTrackinConstants.CarType.StreetStock:
				CarTypeImage.sprite = StreetStockSprite;
				break;
		}
	}
}
