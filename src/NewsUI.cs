/*
 * Shows a blocking news panel on first launch only: Awake shows it when the preference key is
 * missing, and showing it saves the key.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsUI : MonoBehaviour
{
    const string NEWS_KEY = "ShownDownUnderNews";

    public GameObject BlockingBgGo;
    public Button    CloseButton;
       
    void Awake()
    {
        Show(!PlayerPrefs.HasKey(NEWS_KEY));
    }

    void OnEnable()
    {
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
    }

    void OnDisable()
    {
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
    }
    
    void OnCloseButtonClicked()
    {
        Show(false);
    }
    
    void Show(bool state)
    {
        BlockingBgGo.gameObject.SetActive(state);

        if (state)
        {
            // The key is saved as soon as the panel appears, not when it is closed, so quitting
            // without closing still marks it as seen.
            PlayerPrefs.SetInt(NEWS_KEY, 1);
        }
    }
}
