using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-race panel: laps, the pedals, the steering controls of the chosen type, the camera view
/// button and the start countdown.
/// </summary>
public class InRaceUI : MonoBehaviour
{
    /// <summary>
    /// Holds the whole panel, the pedals included.
    /// </summary>
    public GameObject InRaceBg;
    public Text LapsText;
    public Button CameraButton;
    public ArrowDirectionButton LeftArrowButton;
    public ArrowDirectionButton RightArrowButton;
    public SteeringWheel SteeringWheel;
    public TimerAnimation TimerAnimationInstance;

    private bool _isShown;

    private void OnEnable()
    {
        CameraButton.onClick.AddListener(OnCameraButtonClicked);
    }

    private void OnDisable()
    {
        CameraButton.onClick.RemoveListener(OnCameraButtonClicked);
    }

    /// <summary>
    /// Showing the panel starts the race countdown.
    /// </summary>
    public void ShowInRaceUI(bool state)
    {
        _isShown = state;
        InRaceBg.SetActive(state);

        if (state)
        {
            UpdateControlsIfInRace();
            TimerAnimationInstance.StartTimer();
        }
    }

    public void UpdateLapsText(int currentLap, int totalLaps)
    {
        LapsText.text = string.Format("Lap {0}/{1}", currentLap, totalLaps);
    }

    /// <summary>
    /// While the panel shows, only the controls of the saved type stay visible; tilt needs neither
    /// the arrows nor the wheel.
    /// </summary>
    public void UpdateControlsIfInRace()
    {
        if (!_isShown)
        {
            return;
        }

        DirtTrackinConstants.ControlsType controlsType = MyPlayer.Instance.RacerProfileInstance.LastControlsType;
        LeftArrowButton.gameObject.SetActive(controlsType == DirtTrackinConstants.ControlsType.ArrowDirection);
        RightArrowButton.gameObject.SetActive(controlsType == DirtTrackinConstants.ControlsType.ArrowDirection);
        SteeringWheel.gameObject.SetActive(controlsType == DirtTrackinConstants.ControlsType.Steering);
    }

    private void OnCameraButtonClicked()
    {
        BrireZo.DirtTrackin.Player.Instance.CarUIManagerInstance.SwitchCameraIndex();
    }
}
