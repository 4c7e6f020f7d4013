/*
 * Runs the enter-name dialog. As the text changes, both set buttons are enabled only for a name of
 * 4 to 15 characters that BadWordManager does not flag. Either button stores the name in the racer
 * profile, saves it to prefs and hides the dialog. Show pre-fills the stored name and can lock the
 * close button so the player has to set a name.
 */
using UnityEngine;
using UnityEngine.UI;
using Crosstales.BadWord;

public class EnterNameUI : MonoBehaviour
{
	public Button CloseUIButton;
	public Button SetNameButton;
	public GameObject BgGameObject;
	public Button SetNameTextButton;
	public InputField NameInputField;

	void OnEnable() {
		NameInputField.onValueChange.AddListener(OnNameChange);
		CloseUIButton.onClick.AddListener(CloseEnterNameUI);
		SetNameButton.onClick.AddListener(OnClickSetNameButton);
		SetNameTextButton.onClick.AddListener(OnClickSetNameButton);
	}

	void OnNameChange(string newName) {
		// first check profanity
		var bannedWord = BadWordManager.Contains(newName);

		// Length is read from the field rather than from newName; both hold the same text when
		// this is called from the change event or from Show.
		bool validName = bannedWord == false && NameInputField.text.Length >= 4 && NameInputField.text.Length <= 15;

		SetNameButton.interactable = validName;
		SetNameTextButton.interactable = validName;
	}

	void OnDisable() {
		NameInputField.onValueChange.RemoveListener(OnNameChange);
		CloseUIButton.onClick.RemoveListener(CloseEnterNameUI);
		SetNameButton.onClick.RemoveListener(OnClickSetNameButton);
		SetNameTextButton.onClick.RemoveListener(OnClickSetNameButton);
	}
	private void CloseEnterNameUI() {
		Show(false);
	}
	/// <summary>
	/// Both set buttons share this handler.
	/// </summary>
	private void OnClickSetNameButton() {
		Debug.Log("Setting name to: " + NameInputField.text);
		MyPlayer.Instance.RacerProfileInstance.PlayerUserName = NameInputField.text;
		
		// save to cache
		MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();

		Show(false);

	}

	public void Show(bool state, bool disableCloseButton = false) {
		BgGameObject.gameObject.SetActive(state);
		// Passing true for disableCloseButton leaves setting a name as the only way to close the
		// dialog.
		CloseUIButton.interactable = !disableCloseButton;
		NameInputField.placeholder.GetComponent<Text>().text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;
		NameInputField.text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;
		// Re-checks the pre-filled name so the buttons' enabled state matches it straight away.
		OnNameChange(NameInputField.text);
	}
}
