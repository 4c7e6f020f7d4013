/*
 * Drives the car selection screen. Three toggles pick a car type, and the next/previous buttons,
 * left/right arrow keys and swipes cycle the skin index stored on MyPlayer's racer profile for
 * that type. Each step runs GetCurrentIndex, asks RandomAICars for the neighbouring index, stores
 * it with SaveNewIndex, then calls SetMaterialOnModel, which shows only the chosen model and
 * applies the profile's texture to it. _currentSelectedCarType is the state all of these switch
 * on. ChosenDriver saves the profile and leaves for the empty scene and the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarCustomizationUI : MonoBehaviour
{
	public Button BackButton;

	[Header("Car Choice Toggles")]
	public Toggle LateModelCarToggleButton;
	public Toggle ModifiedCarToggleButton;
	public Toggle StreetStockToggleButton;
	public Text DriverNameText;
	public Button NextDriverButton;
	public Button PreviousDriverButton;


	[Header("Car Models")]
	public GameObject ModifiedGameObject;
	public GameObject LateModelGameObject;
	public GameObject StreetStockGameObject;
	public Shader UnlitTextureShader;

	public Material PlayerLateModelMaterial;
	public Material PlayerModifiedMaterial;
	public Material PlayerStreetStockMaterial;

	public GameObject DefaultUIParentGo;
	public CareerCarCustomizationUI CareerCarCustomizationUIInstance;

    /// <summary>
    /// Set in Awake to the most recently awakened instance, and null until one wakes.
    /// </summary>
    private static CarCustomizationUI _instance;

    public static CarCustomizationUI Instance
    {
        get { return _instance; }
    }

	/// <summary>
	/// The car type that every index lookup, index save and material switch keys on; only the three
	/// toggle handlers change it.
	/// </summary>
	private DirtTrackinConstants.CarType _currentSelectedCarType;

	void Awake()
    {
        _instance = this;
		// Runs with the field's default value before any toggle fires, so a model is shown and
		// ApplicationManager gets a car type at load.
		ShowCurrentSelectedCar();
    }

	//----------------------------------------------Events---------------------------------------------//

	private void OnEnable()
	{
		// Every listener added here is removed in OnDisable, so enabling the screen again does not
		// stack duplicate handlers.
		SwipeManager.OnSwipe += OnSwipe;
		BackButton.onClick.AddListener(ChosenDriver);
		NextDriverButton.onClick.AddListener(ShowNextCar);
		PreviousDriverButton.onClick.AddListener(ShowPreviousCar);
		LateModelCarToggleButton.onValueChanged.AddListener(OnLateModelCarToggleValueChanged);
		ModifiedCarToggleButton.onValueChanged.AddListener(OnModifiedCarToggleValueChanged);
		StreetStockToggleButton.onValueChanged.AddListener(OnStreetStockToggleValueChanged);
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.LeftArrow))
		{
			ShowPreviousCar();
		}

		if (Input.GetKeyUp(KeyCode.RightArrow))
		{
			ShowNextCar();
		}
	}

	private void OnDisable()
	{
		SwipeManager.OnSwipe -= OnSwipe;
		BackButton.onClick.RemoveListener(ChosenDriver);
		NextDriverButton.onClick.RemoveListener(ShowNextCar);
		PreviousDriverButton.onClick.RemoveListener(ShowPreviousCar);
		LateModelCarToggleButton.onValueChanged.RemoveListener(OnLateModelCarToggleValueChanged);
		ModifiedCarToggleButton.onValueChanged.RemoveListener(OnModifiedCarToggleValueChanged);
		StreetStockToggleButton.onValueChanged.RemoveListener(OnStreetStockToggleValueChanged);
	}

	//----------------------------------------------Button Events---------------------------------------------//

	private void ShowCurrentSelectedCar()
	{
		HideAllCars();

		ApplicationManager.Instance.CurrentCarType = _currentSelectedCarType;
		DriverNameText.text = string.Empty;
		SetMaterialOnModel();
	}

	private void OnLateModelCarToggleValueChanged(bool state)
	{
		// Only the toggle turning on acts; the false call for a toggle being switched off is
		// ignored, so a type change runs ShowCurrentSelectedCar once.
		if (state)
		{
			// The late model toggle shows the career customization view with true, while the other
			// two pass false and turn the next/previous buttons back on.
			CareerCarCustomizationUIInstance.Show(true);
			_currentSelectedCarType = DirtTrackinConstants.CarType.LateModel;
			ShowCurrentSelectedCar();
		}
	}

	private void OnModifiedCarToggleValueChanged(bool state)
	{
		if (state)
		{
			CareerCarCustomizationUIInstance.Show(false);
			NextDriverButton.gameObject.SetActive(true);
			PreviousDriverButton.gameObject.SetActive(true);

			_currentSelectedCarType = DirtTrackinConstants.CarType.Modified;
			ShowCurrentSelectedCar();
		}
	}

	private void OnStreetStockToggleValueChanged(bool state)
	{
		if (state)
		{
			CareerCarCustomizationUIInstance.Show(false);
			NextDriverButton.gameObject.SetActive(true);
			PreviousDriverButton.gameObject.SetActive(true);

			_currentSelectedCarType = DirtTrackinConstants.CarType.StreetStock;
			ShowCurrentSelectedCar();
		}
	}

	private void OnLateModelCustomisationModeButtonClick()
	{
		DefaultUIParentGo.SetActive(true);
		CareerCarCustomizationUIInstance.Show(true);
	}

	private void OnSwipe(DirtTrackinConstants.SwipeDirection swipeDirection)
	{
		Debug.Log("Swipe " + swipeDirection);
		// A left swipe steps back and a right swipe steps forward, the same as the arrow keys in
		// Update; other directions do nothing.
		if (swipeDirection == DirtTrackinConstants.SwipeDirection.Left)
		{
			ShowPreviousCar();
		}

		if (swipeDirection == DirtTrackinConstants.SwipeDirection.Right)
		{
			ShowNextCar();
		}
	}

	private void ShowNextCar()
	{
		var currentIndex = GetCurrentIndex();
		
		// RandomAICars decides how the index moves and wraps; here the result is only stored on
		// the profile before SetMaterialOnModel looks up the material for that profile.
		var nextIndex = RandomAICars.Instance.GetNextIndex(currentIndex);

		SaveNewIndex(nextIndex);
		
		SetMaterialOnModel();
	}

	private void ShowPreviousCar()
	{
		var currentIndex = GetCurrentIndex();
		
		var nextIndex = RandomAICars.Instance.GetPreviousIndex(currentIndex);

		SaveNewIndex(nextIndex);
		
		SetMaterialOnModel();
	}

	public void SetMaterialOnModel()
	{
		// All three models are hidden first so that after the switch only the model of the current
		// type is active.
		ModifiedGameObject.SetActive(false);
        LateModelGameObject.SetActive(false);
        StreetStockGameObject.SetActive(false);

        // The texture comes from the material RandomAICars returns for the current profile; the
        // switch below only decides where it is applied.
        var currentTexture = RandomAICars.Instance.GetMaterial(MyPlayer.Instance.RacerProfileInstance).mainTexture;

        // Set the material on the car type that is active.
        switch (_currentSelectedCarType)
        {
            case DirtTrackinConstants.CarType.LateModel:
                LateModelGameObject.SetActive(true);
                // With a custom skin the late model is shown unchanged and the driver name text
                // keeps its previous value.
                if (MyPlayer.Instance.RacerProfileInstance.HasCustomSkin)
                {
                    Debug.Log("No changes here since player has a custom skin.");
                }
                else
                {
                    PlayerLateModelMaterial.mainTexture = currentTexture;

					// Besides the shared PlayerLateModelMaterial, every child renderer material
					// whose name contains PlayerLateModel gets the texture and UnlitTextureShader
					// directly.
					MeshRenderer[] mrs = LateModelGameObject.GetComponentsInChildren<MeshRenderer>();

					foreach(MeshRenderer mr in mrs) 
						for(int i = 0; i < mr.materials.Length; i++)
							if(mr.materials[i].name.Contains("PlayerLateModel"))
							{
								// The array is read, edited and assigned back to mr.materials so
								// the changed material reaches the renderer.
								Material[] materials = mr.materials;
								
								// A slot that already shows this texture is skipped and keeps its
								// current shader.
								if(materials[i].GetTexture("_MainTex") == currentTexture) {
									Debug.Log("No need to replace texture cause they're the same already.");
									continue;
								}
								
								materials[i].SetTexture("_MainTex", currentTexture);
								materials[i].shader = UnlitTextureShader;
								mr.materials = materials;
								
								Debug.LogWarning(string.Format("Body material texture now changed to {0} on {1}.", currentTexture.name, LateModelGameObject.name));
							}
                    
                    DriverNameText.text = PlayerLateModelMaterial.mainTexture.name;
                    // Clearing the custom skin flag and saving records on the profile that it now
                    // uses the indexed stock skin.
                    MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = false;
                    MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
                    Debug.Log("Setting driver to " + PlayerLateModelMaterial.mainTexture.name);
                }
                break;
            case DirtTrackinConstants.CarType.Modified:
                ModifiedGameObject.SetActive(true);
                // Modified and street stock only change the texture on the shared material asset
                // and show its name; no renderer is edited and nothing is saved.
                PlayerModifiedMaterial.mainTexture = currentTexture;
                DriverNameText.text = PlayerModifiedMaterial.mainTexture.name;
                break;
            case DirtTrackinConstants.CarType.StreetStock:
                StreetStockGameObject.SetActive(true);
                PlayerStreetStockMaterial.mainTexture = currentTexture;
                DriverNameText.text = PlayerStreetStockMaterial.mainTexture.name;
                break;
        }
	}

	private void SaveNewIndex(int newIndex)
	{
		// Writes only the profile field for the current type. The profile is saved later by
		// SaveDataInPrefs, either in SetMaterialOnModel's late model branch or in ChosenDriver.
		switch (_currentSelectedCarType)
		{
			case DirtTrackinConstants.CarType.LateModel:
				MyPlayer.Instance.RacerProfileInstance.LateModelMaterialIndex = newIndex;
				break;
			case DirtTrackinConstants.CarType.Modified:
				MyPlayer.Instance.RacerProfileInstance.ModifiedsMaterialIndex = newIndex;
				break;
			case DirtTrackinConstants.CarType.StreetStock:
				MyPlayer.Instance.RacerProfileInstance.StreetStockMaterialIndex = newIndex;
				break;
		}
	}

	private int GetCurrentIndex()
	{
		// Stays 0 when the current type is none of the three handled cases.
		var currentIndex = 0;
		
		switch (_currentSelectedCarType)
		{
			case DirtTrackinConstants.CarType.LateModel:
				currentIndex = MyPlayer.Instance.RacerProfileInstance.LateModelMaterialIndex;
				break;
			case DirtTrackinConstants.CarType.Modified:
				currentIndex = MyPlayer.Instance.RacerProfileInstance.ModifiedsMaterialIndex;
				break;
			case DirtTrackinConstants.CarType.StreetStock:
				currentIndex = MyPlayer.Instance.RacerProfileInstance.StreetStockMaterialIndex;
				break;
		}

		return currentIndex;
	}

	private void HideAllCars()
	{
		ModifiedGameObject.SetActive(false);
		LateModelGameObject.SetActive(false);
		StreetStockGameObject.SetActive(false);
	}

	public void ChosenDriver()
	{
		// The profile is saved before the scene load so the choices survive it; the UI screen is
		// then set to the main menu.
		MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();

		UnityEngine.Application.LoadLevel(DirtTrackinConstants.EMPTY_SCENE);
		UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
	}
}
