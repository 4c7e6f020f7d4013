/*
 * Shows or hides a background whose button opens the game's store listing; the click listener
 * exists only between OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppUpdateRequiredUI : MonoBehaviour {

    public Image BgImage;
    public Button DownloadButton;

    private void OnEnable()
    {
        DownloadButton.onClick.AddListener(OnClickDownloadButton);
    }

    private void OnDisable()
    {
        DownloadButton.onClick.RemoveListener(OnClickDownloadButton);
    }

    private void OnClickDownloadButton()
    {
        UnityEngine.Application.OpenURL("market://details?id=com.valvario.dirttrackin");
    }

    public void Show(bool state)
    {
        BgImage.gameObject.SetActive(state);
    }
}
