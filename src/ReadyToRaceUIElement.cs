/*
 * Holds the texts and host marker of one player row in the lobby list. SetColor tints all three
 * texts alike, for example to mark the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReadyToRaceUIElement : MonoBehaviour 
{
    public Text UnderlineText;
    public Text PlayerNameText;
    public Text IsReadyToRaceText;
    public GameObject RaceHostGameObject;

    public void SetColor(Color color)
    {
        UnderlineText.color = color;
        PlayerNameText.color = color;
        IsReadyToRaceText.color = color;
    }
}
