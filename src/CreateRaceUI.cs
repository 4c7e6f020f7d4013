/*
 * Drives the create-race panel, where the player picks a track, car type, lap count and AI
 * difficulty, and an optional leaderboard view for that track and car. The Show methods set a
 * shown flag and clear an init flag. While shown, Update first selects the toggles that match the
 * stored choices, then each frame copies the active toggles back into ApplicationManager and
 * rewrites the start button's text. The start button checks that the track is purchased and then
 * loads the race level. The leaderboard asks PlayerDataManager for the data and fills a pool of
 * row items that only grows, cloning a template row as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class CreateRaceUI : MonoBehaviour
{
	public Text LapsText;
	public Slider LapsSlider;
	public Text DifficultyText;
	public Slider DifficultySlider;
	public Text LeaderboardTitleText;
	public ToggleGroup TrackToggleGroup;
	public Text ChoseRaceAndTrackBtnText;
	public Button ChoseRaceAndTrackButton;
	public ToggleGroup CarTypeToggleGroup;
	public Button CloseLeaderboardButton;
	public Image LoadingLeaderboardDataImage;
	public Text LoadingLeaderboardDataText;
	public Scrollbar TrackSelectionScrollbar;
	public RectTransform CreateRacePanelTransform;
	public RectTransform LeaderboardViewTransform;
	public LeaderboardDataItem LeaderboardDataItemInstance;

	private bool _isInit;
	private bool _showState;
	/// <summary>
	/// Pool of leaderboard rows that is reused across loads; index 0 is always the template row
	/// from the scene.
	/// </summary>
	private List<LeaderboardDataItem> _leaderboardDataItems;

	void Start() {
		// The template row becomes the first pooled item, so a one-entry leaderboard creates no
		// clone.
		_leaderboardDataItems = new List<LeaderboardDataItem>();
		_leaderboardDataItems.Add(LeaderboardDataItemInstance);
	}

	void OnEnable() {
		// The sliders start from the stored settings; the difficulty enum is cast to its integer,
		// which SetAIDifficulty expects to be 0 to 3.
		LapsSlider.value = ApplicationManager.Instance.NumberOfLaps;
		CloseLeaderboardButton.onClick.AddListener(CloseLeaderboard);
		ChoseRaceAndTrackButton.onClick.AddListener(ChosenRaceAndTrack);
		DifficultySlider.value = (int)ApplicationManager.Instance.AIDifficultyLevel;
	}


	void Update() {
		if (_showState) {
			// Runs once per show, because both Show methods clear _isInit. The stored track and
			// car enum values are used as child indexes, so the toggle children must be in the
			// same order as those enums.
			if(_isInit == false) {
				Toggle[] componentsInChildren = TrackToggleGroup.GetComponentsInChildren<Toggle>();
				TrackToggleGroup.SetAllTogglesOff();
				componentsInChildren[(int)ApplicationManager.Instance.ChosenRaceTrack].isOn = true;
				Toggle[] toggles = CarTypeToggleGroup.GetComponentsInChildren<Toggle>();
				CarTypeToggleGroup.SetAllTogglesOff();
				toggles[(int)ApplicationManager.Instance.CurrentCarType].isOn = true;

				_isInit = true;
			}

			var carTypeSelected = CarTypeToggleGroup.ActiveToggles();
			var trackSelected = TrackToggleGroup.ActiveToggles();
			// ElementAt(0) throws if no track toggle is on, so the group must always keep one
			// toggle active.
			var trackToggle = trackSelected.ElementAt(0);

			var track = RaceHelpers.GetTrackNameFromString(trackToggle.name);
			// Picking a track that is not purchased opens the store popup, but the code below
			// still makes it the chosen track; the purchase is checked again in ChosenRaceAndTrack
			// before a race can start.
			if(track != ApplicationManager.Instance.ChosenRaceTrack){
				var purchasableTrack = trackToggle.GetComponent<PurchasableTrack>();
				if(purchasableTrack != null &&  StoreManagerBase.HasPurchasedTrack(purchasableTrack.TrackName) == false) {
					UIController.Instance.StoreUIInstance.ShowStorePopup(true);
					Debug.LogWarning(string.Format("Clicked on selectable track {0}. Not purchased yet so show store popup", purchasableTrack.TrackName));	
				}
			}

			if(track != ApplicationManager.Instance.ChosenRaceTrack) {
				ApplicationManager.Instance.ChosenRaceTrack = RaceHelpers.GetTrackNameFromString(trackToggle.name);
				// The difficulty label and setting are re-applied from the slider whenever the
				// track changes.
				SetAIDifficulty();
			}
			var carType = RaceHelpers.GetCarTypeNameFromString(carTypeSelected.ElementAt(0).name);
			if (carType != ApplicationManager.Instance.CurrentCarType) {
				ApplicationManager.Instance.CurrentCarType = carType;
			}

			// Race modes not listed here leave the button text as it was.
			switch (ApplicationManager.Instance.RaceMode){
				case DirtTrackinConstants.RaceMode.HotLaps:
					ChoseRaceAndTrackBtnText.text = string.Format("Hot laps at {0} with {1}.", RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()), RaceHelpers.BeautifyCarType());
					break;
				case DirtTrackinConstants.RaceMode.SinglePlayer:
					ChoseRaceAndTrackBtnText.text = string.Format("Single player at {0} with {1}.", RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()), RaceHelpers.BeautifyCarType());
					break;
				case DirtTrackinConstants.RaceMode.MultiPlayer:
					ChoseRaceAndTrackBtnText.text = string.Format("Start server at {0} with {1}", RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()), RaceHelpers.BeautifyCarType());
					break;
			}
		}
	}

	void OnDisable() {
		CloseLeaderboardButton.onClick.RemoveListener(CloseLeaderboard);
		ChoseRaceAndTrackButton.onClick.RemoveListener(ChosenRaceAndTrack);
	}

	public void SetNumberOfLaps() {
		// The label shows the raw slider value, but the stored count is rounded up, so a value of
		// 3.2 would display 3.2 and store 4.
		LapsText.text = String.Format("<color=#13FE00> {0}</color> laps", LapsSlider.value);
		ApplicationManager.Instance.SetNumberOfLaps(Mathf.CeilToInt(LapsSlider.value));
	}

	public void SetAIDifficulty() {
		// Approximately allows for float error in the slider value: 0, 1, 2 and 3 map to Easy,
		// Medium, Hard and Insane. Any other value, such as 1.5, logs a warning and falls back to
		// Easy.
		if (Mathf.Approximately(DifficultySlider.value, 0.0f)) {
			ApplicationManager.Instance.SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel.Easy);
		} else if (Mathf.Approximately(DifficultySlider.value, 1.0f)) {
			ApplicationManager.Instance.SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel.Medium);
		}else if (Mathf.Approximately(DifficultySlider.value, 2.0f)) {
			ApplicationManager.Instance.SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel.Hard);		
		}else if (Mathf.Approximately(DifficultySlider.value, 3.0f)) {
			ApplicationManager.Instance.SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel.Insane);
		} else{
			Debug.LogWarning(String.Format("CreateRaceUI.SetAIDifficulty() - AI reset to default as value was: {0}.", DifficultySlider.value));
			ApplicationManager.Instance.SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel.Easy);
		}

		// Insane gets its own label color and every other level shares a second one; the label
		// shows the enum name in that color.
		var difficultyTextColor = ApplicationManager.Instance.AIDifficultyLevel == DirtTrackinConstants.AIDifficultyLevel.Insane ? "#FE7526" : "#13FE00";
		var difficultyTextFormat = "AI: <color={1}>{0}</color>";//hacky but meh
		DifficultyText.text = String.Format(difficultyTextFormat, ApplicationManager.Instance.AIDifficultyLevel, difficultyTextColor);
	}

	public void ShowCreateRaceUI(bool show) {
		_showState = show;
		// Clearing _isInit makes the next Update select the toggles again from the stored choices.
		_isInit = false;
		CreateRacePanelTransform.gameObject.SetActive(show);
		if (show) {
			// Scrolls the track list to match the chosen track, taking its enum index over 15; for
			// example, index 3 gives 0.2.
			TrackSelectionScrollbar.value = (int)ApplicationManager.Instance.ChosenRaceTrack/15f;
			// Re-enables the start button that ChosenRaceAndTrack turns off when clicked.
			ChoseRaceAndTrackButton.interactable = true;
			switch (ApplicationManager.Instance.RaceMode) {
				case DirtTrackinConstants.RaceMode.HotLaps:
					LapsSlider.gameObject.SetActive(true);
					DifficultySlider.gameObject.SetActive(false);
					SetNumberOfLaps();
					break;
				case DirtTrackinConstants.RaceMode.SinglePlayer:
					LapsSlider.gameObject.SetActive(true);
					DifficultySlider.gameObject.SetActive(true);
					SetNumberOfLaps();
					SetAIDifficulty();
					break;
				case DirtTrackinConstants.RaceMode.MultiPlayer:
					LapsSlider.gameObject.SetActive(false);
					DifficultySlider.gameObject.SetActive(false);
					break;
			}

		} else {
			// Hiding also closes any open leaderboard and hides its rows.
			CloseLeaderboard();
			DifficultySlider.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same as ShowCreateRaceUI but without mode handling: the laps slider is always shown, and the
	/// scrollbar, difficulty and leaderboard are left as they are.
	/// </summary>
	public void ShowCreatePrivateRaceUI(bool show) {
		_showState = show;
		_isInit = false;
		LapsSlider.gameObject.SetActive(true);
		ChoseRaceAndTrackButton.interactable = true;
		CreateRacePanelTransform.gameObject.SetActive(show);
	}

	public void LoadLeaderboard() {
		LeaderboardViewTransform.gameObject.SetActive(true);
		LeaderboardTitleText.text = String.Format("{0} - {1} Leaderboard", RaceHelpers.BeautifyCarType(), RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()));
		ShowLoadingLeaderboardData(true, "Loading leaderboard data...");
		Debug.LogWarning(String.Format("Loading leaderboard for {0} and {1}", ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType));
		// The request is asynchronous; one of the two callbacks below finishes the view.
		PlayerDataManager.Instance.GetLeaderBoardData(ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType, OnGotLeaderboardSuccess, OnGotLeaderboardFailure);
				
	}

	private void OnGotLeaderboardFailure(PlayFab.PlayFabError error) {
		// The loading image stays visible so that the message takes the place of the data.
		ShowLoadingLeaderboardData(true, "Failed loading data.  Make sure you are logged in using Facebook.");
		Debug.LogWarning(String.Format("CreateRaceUI.OnGotLeaderboardFailure. {0}", error));
	}

	private void OnGotLeaderboardSuccess(GetLeaderboardResult getLeaderboardResult) {
		Debug.LogWarning(String.Format("CreateRaceUI.OnGotLeaderboardSuccess. Received {0} records.", getLeaderboardResult.Leaderboard.Count));
		var leaderBoard = getLeaderboardResult.Leaderboard;

		// Clones the template under the same parent until there is one row per entry. The pool
		// never shrinks, so extra rows from an earlier, longer load stay hidden.
		while (leaderBoard.Count > _leaderboardDataItems.Count) {
			var leaderboardDataItem = Instantiate(LeaderboardDataItemInstance) as LeaderboardDataItem;
			leaderboardDataItem.transform.parent = LeaderboardDataItemInstance.transform.parent;
			_leaderboardDataItems.Add(leaderboardDataItem);
		}

		// off all the leaderboard data items before we assign data items into it
		TurnOffLeaderboardItems();

		int counter = 0;
		foreach (var playerLeaderboardEntry in leaderBoard) {

			// Rank is the entry's position in the result plus one, so the result is taken to be in
			// rank order.
			_leaderboardDataItems[counter].NameText.text = String.Format("{0} - {1}", (counter + 1), playerLeaderboardEntry.DisplayName);

			string formattedRealTime = String.Format("{0:00.00000}", PlayerDataManager.GetRealTimeFromStoredInt(playerLeaderboardEntry.StatValue));
			// The time is formatted with five decimals and then cut to six characters, so
			// 12.345678 becomes "12.34568" and shows as "12.345s". A time of 100 or more keeps
			// only two decimals.
			_leaderboardDataItems[counter].BestLapText.text = String.Format("{0}s", formattedRealTime.Substring(0, 6));

			_leaderboardDataItems[counter].gameObject.SetActive(true);
			// Assigning transform.parent keeps the world transform, so a cloned row can end up
			// with a changed local scale; this resets it.
			_leaderboardDataItems[counter].transform.localScale = Vector3.one;
			counter++;
		}

		ShowLoadingLeaderboardData(false, string.Empty);

	}

	void TurnOffLeaderboardItems() {
		// Guards calls made before Start has built the pool, for example ShowCreateRaceUI(false)
		// or CloseLeaderboard arriving early.
		if (_leaderboardDataItems == null) {
			return;
		}

		foreach (var t in _leaderboardDataItems) {
			t.gameObject.SetActive(false);
		}
	}


	private void CloseLeaderboard() {
		TurnOffLeaderboardItems();
		LeaderboardViewTransform.gameObject.SetActive(false);
	}

	private void ShowLoadingLeaderboardData(bool show, string message) {
		LoadingLeaderboardDataImage.gameObject.SetActive(show);
		LoadingLeaderboardDataText.text = message;
	}

	void ChosenRaceAndTrack() {
		// Turned off first to stop repeated clicks; only the two Show methods turn it back on.
		ChoseRaceAndTrackButton.interactable = false;

		Debug.Log(String.Format("Clicked ChosenRaceAndTrack {0} and Race mode is: {1}.", ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.RaceMode));

		if (StoreManagerBase.HasPurchasedTrack(ApplicationManager.Instance.ChosenRaceTrack) == false){
			UIController.Instance.StoreUIInstance.ShowStorePopup(true);
			Debug.LogWarning(string.Format("Clicked on selectable track {0}. Not purchased yet so show store popup", ApplicationManager.Instance.ChosenRaceTrack));	
			return;
		}

		var nrLaps = Mathf.CeilToInt(LapsSlider.value);
		// From the quick race menu, the multiplayer default lap count replaces the slider value.
		if (UIController.Instance.CurrentUIScreen == UIController.UIScreen.CreateQuickRaceMenu){
			nrLaps = DirtTrackinConstants.DEFAULT_NUMBER_OF_LAPS_MULTIPLAYER;
		}

		ApplicationManager.Instance.LoadLevelToStartRace(nrLaps);
	}


}
