// Settings and pause: the saved control type, sensitivities and volume, and how they act in a race.
using BrireZo.DirtTrackin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings chosen in one run are checked in a second run on the same data folder, and pause is
/// checked inside a race.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void SettingsSaveControlsSensitivitiesAndVolumeAndPauseTheRace()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SignInAsGuest();
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            Assert.True(game.IsShown("SettingsPanel"));
            // While the settings panel is open the volume is 0. Closing the panel restores
            // MAX_VOLUME unless the volume button was switched off.
            Assert.Equal(0f, AudioListener.volume);
            // The arrow controls are on by default, and the control-type toggles exclude each
            // other, so choosing the steering wheel turns the arrows off.
            Assert.True(game.Find("ArrowDirectionSensitivityToggle").GetComponent<Toggle>().isOn);

            game.Click("SteeringDirectionSensitivityToggle");
            Assert.False(game.Find("ArrowDirectionSensitivityToggle").GetComponent<Toggle>().isOn);
            game.Slide("TiltDirectionSensitivitySlider", 1.5f);
            game.Slide("ArrowDirectionSensitivitySlider", 2.5f);
            game.Slide("SteeringDirectionSensitivitySlider", 0.5f);
            // The label shows 0.5 as ".5".
            Assert.Equal(".5", game.Text("SteeringDirectionSensitivitySliderText"));
            game.Click("DTLogoButton");
            game.Click("TORBENIALogoButton");
            // The game log records each URL opened by the two logo buttons.
            Assert.Contains("[open url] https://game-page.example/", game.Log);
            Assert.Contains("[open url] https://www.studio-site.example/", game.Log);

            game.Click("SettingsCloseButton");
            Assert.False(game.IsShown("SettingsPanel"));
            Assert.Equal(DirtTrackinConstants.MAX_VOLUME, AudioListener.volume);
            game.Key(KeyCode.Escape);
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            game.Click("SettingsVolumeButton");
            Assert.True(game.IsShown("VolumeOffImage"));
            Assert.False(game.IsShown("VolumeOnImage"));
            game.Click("SettingsCloseButton");
            Assert.Equal(0f, AudioListener.volume);
        }

        // The second run reads back the chosen control type, all three sensitivities and the
        // volume-off state.
        using (var game = new GameRun(folder))
        {
            game.Wait(2);
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            Assert.True(game.Find("SteeringDirectionSensitivityToggle").GetComponent<Toggle>().isOn);
            Assert.Equal(1.5f, game.Find("TiltDirectionSensitivitySlider").GetComponent<Slider>().value);
            Assert.Equal(2.5f, game.Find("ArrowDirectionSensitivitySlider").GetComponent<Slider>().value);
            Assert.Equal(0.5f, game.Find("SteeringDirectionSensitivitySlider").GetComponent<Slider>().value);
            Assert.True(game.IsShown("VolumeOffImage"));
            game.Click("SettingsCloseButton");

            RaceSteps.StartRace(game);
            // With steering-wheel control saved, the race shows the wheel, hides the arrows, and
            // enables only the steering input component.
            Assert.True(game.IsShown("SteeringWheel"));
            Assert.False(game.IsShown("LeftArrowButton"));
            Assert.True(Player.Instance.SteeringInputInstance.enabled);
            Assert.False(Player.Instance.ArrowSteeringInputInstance.enabled);

            game.Press("GasPedal");
            game.Wait(2);
            // Escape in a race opens the settings panel and sets Time.timeScale to 0, so the car
            // keeps its position for 2 seconds. The sign-in button is not offered there.
            game.Key(KeyCode.Escape);
            Assert.True(game.IsShown("SettingsPanel"));
            Assert.False(game.IsShown("FacebookSignInButton"));
            Assert.Equal(0f, Time.timeScale);
            Vector3 paused = Player.Instance.transform.position;
            game.Wait(2);
            Assert.Equal(paused, Player.Instance.transform.position);
            game.Click("SettingsCloseButton");
            // Closing the panel sets the time scale back to 1, and the car moves again.
            Assert.Equal(1f, Time.timeScale);
            game.Wait(1);
            Assert.NotEqual(paused, Player.Instance.transform.position);
        }
    }

    [Fact]
    public void ControlTypeChosenInARaceSwapsTheControlsAndSteersByItsSensitivity()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            // The sensitivities are set before the race, and the control type is switched during
            // the race.
            game.Slide("SteeringDirectionSensitivitySlider", 1.5f);
            game.Slide("TiltDirectionSensitivitySlider", 3f);
            game.Click("SettingsCloseButton");
            RaceSteps.StartRace(game);
            var car = Player.Instance.GetComponent<CarControl>();

            game.Key(KeyCode.Escape);
            game.Click("SteeringDirectionSensitivityToggle");
            game.Click("SettingsCloseButton");
            Assert.True(game.IsShown("SteeringWheel"));
            Assert.False(game.IsShown("RightArrowButton"));
            // With steering sensitivity 1.5, pressing the wheel at 50 gives a steer input of 0.75,
            // compared to three decimal places.
            game.Press("SteeringWheel", 50f);
            game.Frames(1);
            Assert.Equal(0.75f, car.steerInput, 3);
            game.Release("SteeringWheel");
            game.Frames(1);
            // Releasing the wheel brings the steering back to 0 within one frame.
            Assert.Equal(0f, car.steerInput);

            game.Key(KeyCode.Escape);
            game.Click("TiltDirectionSensitivityToggle");
            game.Click("SettingsCloseButton");
            Assert.False(game.IsShown("SteeringWheel"));
            Assert.False(game.IsShown("RightArrowButton"));
            // With tilt sensitivity 3, a device tilt of -0.2 on x gives a steer input of -0.6.
            Engine.SetAcceleration(new Vector3(-0.2f, 0f, 0f));
            game.Frames(2);
            Assert.Equal(-0.6f, car.steerInput, 3);
            // The control type chosen during the race is stored on the player's profile.
            Assert.Equal(DirtTrackinConstants.ControlsType.Tilt, MyPlayer.Instance.RacerProfileInstance.LastControlsType);
        }
    }
}
