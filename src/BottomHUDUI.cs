/*
 * Fills the bottom HUD with a version label built from VersionNumber and the player's username
 * read from MyPlayer's racer profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomHUDUI : MonoBehaviour
{
    public Text VersionText;
    public Text PlayerUsernameText;

    public void Awake()
    {
        VersionText.text = string.Format("V{0}", DirtTrackinConstants.VersionNumber);
    }

    public void ShowBottomHUD(bool state)
    {
        VersionText.gameObject.SetActive(state);
        PlayerUsernameText.gameObject.SetActive(state);
        // The username is read again on every call, hiding included, so MyPlayer and its profile
        // must already exist.
        PlayerUsernameText.text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;

    }

    public void Refresh()
    {
        VersionText.text = string.Format("V{0}", DirtTrackinConstants.VersionNumber);
        PlayerUsernameText.text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;
    }
}
