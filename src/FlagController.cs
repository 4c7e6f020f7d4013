/*
 * Keeps one persistent flag display and swaps the texture on a mesh renderer to show the race flag
 * state. After each scene load it looks up the object named by GREEN_FLAG_OBJECT_NAME if no
 * renderer is held, then shows the green flag. Other code changes the flag through the static
 * Instance set in Awake. While no renderer is held, every update is silently ignored.
 */
using UnityEngine;

public class FlagController : MonoBehaviour
{
    const string GREEN_FLAG_OBJECT_NAME = "greenflag";

    public Texture GreenFlag;
    public Texture WhiteFlag;
    public Texture CheckeredFlag;
    public MeshRenderer FlagMeshRenderer;

	// Singleton
	static FlagController _instance;

	public static FlagController Instance { get { return _instance; } }

	public enum FlagState
	{
        None,
        Green,
		White,
		Checkered
	}
	
	public void Awake()
	{
        // The most recently awakened instance becomes Instance.
        _instance = this;
		DontDestroyOnLoad(gameObject);
	}

    public void OnLevelWasLoaded(int level)
    {
        FindRenderer();
        UpdateFlagState(FlagState.Green);
    }

	public void UpdateFlagState(FlagState flagState)
    {
        // If the renderer hasn't been found then we cannot update the flag state.
        if (FlagMeshRenderer == null)
        {
            return;
        }

        // Make the renderer visible then sort out which texture is needed.
        FlagMeshRenderer.enabled = true;

        switch (flagState)
        {
            // None is the only state that hides the renderer; every other state keeps the enabled
            // flag set just above.
            case FlagState.None:
                {
                    FlagMeshRenderer.enabled = false;
                    break;
                }

            case FlagState.Green:
                {
                    // Reading material gives this renderer its own material instance, so the
                    // texture change doesn't reach other renderers that share the asset.
                    FlagMeshRenderer.material.mainTexture = GreenFlag;
                    break;
                }

            case FlagState.White:
                {
                    FlagMeshRenderer.material.mainTexture = WhiteFlag;
                    break;
                }

            case FlagState.Checkered:
                {
                    FlagMeshRenderer.material.mainTexture = CheckeredFlag;
                    break;
                }

            default:
                {
                    Debug.LogWarning(string.Format("Flag state {0} not handled.", flagState));
                    break;
                }
        }
    }

    void FindRenderer()
    {
        // A renderer from an unloaded scene compares equal to null under Unity's object equality,
        // so each new scene triggers a fresh search. A renderer that still exists is kept.
        if (FlagMeshRenderer == null)
        {
            var greenFlagObject = GameObject.Find(GREEN_FLAG_OBJECT_NAME);

            if (greenFlagObject != null)
            {
                FlagMeshRenderer = greenFlagObject.GetComponent<MeshRenderer>();
            }
        }
    }
}
