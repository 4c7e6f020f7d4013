/*
 * Holds the one persistent local player: Awake publishes it as Instance, keeps it across scene
 * loads and loads its racer profile from saved prefs before login resumes.
 */
using BrireZo.DirtTrackin;
using UnityEngine;

public class MyPlayer : MonoBehaviour {

    //Singleton logic

    private static MyPlayer _instance;
    public RacerProfile RacerProfileInstance;
    #region GameObject Properties

    public GameObject CarInstance { get; set; }

    #endregion

    public static MyPlayer Instance {
        get {
            return _instance;
        }
    }

    private void Awake() {
        _instance = this;
        DontDestroyOnLoad(this.gameObject);

        RacerProfileInstance = new RacerProfile();
        RacerProfileInstance.LoadDataFromPrefs();
        LoginManager.Instance.ResumeLogin();
    }
}
