/*
 * Applies the player's saved camera view to the car camera and lets the player cycle through the
 * views, saving each choice to PlayerPrefs. Until the AI controller raises onRaceStart, Update
 * applies the current view again every frame.
 */
using UnityEngine;

public class CarUIManager : MonoBehaviour
{	
	private bool _hasRaceStarted;
	private int _currentCameraView;
	private IRDSCarCamera _irdsCarCamera;
	private IRDSCarControllerAI _irdsCarControllerAI;
	
	/// <summary>
	/// Order matters: the saved preference and the default of 4 (ExteriorViewN) are positions in
	/// this array.
	/// </summary>
	public string[] cameraViews = new string[] { "Roof","Driver", "Hood", "WheelLeft", "ExteriorViewN" };

	void Awake () 
	{
		_irdsCarCamera = FindObjectOfType<IRDSCarCamera>();
		_irdsCarControllerAI = GetComponent<IRDSCarControllerAI>();
	}

	
	// Use this for initialization
	void Start () 
	{
        Camera.main.nearClipPlane = 0.1f;
	}

    void OnEnable()
    {
    	_irdsCarControllerAI.onRaceStart += OnRaceStart;
    	SetCameraFromPrefs();
    }
    void OnDisable()
    {
    	_irdsCarControllerAI.onRaceStart -= OnRaceStart;
    }
	
	void Update () 
	{
		if(!_hasRaceStarted)
		{
    		SetCameraView();
		}
	}

	private void OnRaceStart()
	{
		_hasRaceStarted = true;
	}

	private void SetCameraFromPrefs()
	{
		if(PlayerPrefs.HasKey(DirtTrackinConstants.PREFERRED_CAMERA_CHOICE))
		{
			_currentCameraView = PlayerPrefs.GetInt(DirtTrackinConstants.PREFERRED_CAMERA_CHOICE);
			Debug.Log("Found preferred camera value. Set initial camera view.");
		}
		else
		{
			_currentCameraView = 4;
			Debug.Log("No preferred camera value. Set default camera view.");
		}

		SetCameraView();
	}

    private void SetCameraView()
    {
		_irdsCarCamera.changeView(cameraViews[_currentCameraView]);
	}

    public void SwitchCameraIndex()
    {
		_currentCameraView++;//with array of 5 this will move through 0,1,2,3,4, 0, 1 ......
		_currentCameraView %= cameraViews.Length; //will assure to go back to index 0

		// Saved at once, so the next OnEnable starts on this view; for example, index 4 wraps to 0
		// and selects Roof.
		PlayerPrefs.SetInt(DirtTrackinConstants.PREFERRED_CAMERA_CHOICE, _currentCameraView);
		
		SetCameraView();
    }
}
