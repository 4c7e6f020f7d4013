using UnityEngine;

/// <summary>
/// Keeps Android in sticky immersive mode by hiding the navigation and status bars on start, on
/// focus and on resume.
/// </summary>
public class DisableAndroidNavigationUI : MonoBehaviour 
{
    /// <summary>
    /// These values mirror the Android View system UI flags; they are distinct bits, so adding them
    /// equals OR-ing them.
    /// </summary>
    private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 2;
    private const int SYSTEM_UI_FLAG_LAYOUT_STABLE = 256;
    private const int SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION = 512;
    private const int SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN = 1024;
    private const int SYSTEM_UI_FLAG_IMMERSIVE = 2048;
    private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 4096;
    private const int SYSTEM_UI_FLAG_FULLSCREEN = 4;
    
    //Declared at top of class
    private static AndroidJavaObject activityInstance;
    private static AndroidJavaObject windowInstance;
    private static AndroidJavaObject viewInstance;	

    public delegate void RunPtr();

    //Runs a bit of code on the activity's running thread - in general any GUI calls MUST be run on the same thread as your
    //main Unity app
    public static void Run()
    {
        //Set visibility and layout flags
        //Notes: http://developer.android.com/reference/android/widget/FrameLayout.html#attr_android:layout_gravity
        //http://developer.android.com/training/system-ui/navigation.html#107
        //http://developer.android.com/reference/android/view/View.html#SYSTEM_UI_FLAG_HIDE_NAVIGATION
        //http://developer.android.com/reference/android/view/View.html#SYSTEM_UI_FLAG_LOW_PROFILE
        //Hide nav bar and set sticky immersive mode
        if (viewInstance != null)
            viewInstance.Call("setSystemUiVisibility",SYSTEM_UI_FLAG_LAYOUT_STABLE+SYSTEM_UI_FLAG_LAYOUT_HIDE_NAVIGATION+SYSTEM_UI_FLAG_LAYOUT_FULLSCREEN+SYSTEM_UI_FLAG_HIDE_NAVIGATION+SYSTEM_UI_FLAG_IMMERSIVE_STICKY+SYSTEM_UI_FLAG_FULLSCREEN);
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
    void OnEnable()
    {
        DisableNavUI();
    }

    void OnApplicationFocus()
    {
        DisableNavUI();
    }

    /// <summary>
    /// Flags are reapplied only on resume, because Android can restore the bars while the app is in
    /// the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            DisableNavUI();
        }
    }

    public static void DisableNavUI()
    {
        // Returns early on other platforms because the Java bridge classes exist only on Android.
        if (Application.platform != RuntimePlatform.Android) return;

        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            // The activity, window and decor view are fetched again on every call so a recreated
            // activity is never held stale.
            activityInstance = jc.GetStatic<AndroidJavaObject>("currentActivity");
            windowInstance = activityInstance.Call<AndroidJavaObject>("getWindow");
            viewInstance = windowInstance.Call<AndroidJavaObject>("getDecorView");

            var runOnUI = new AndroidJavaRunnable(new RunPtr(Run).Invoke);
            activityInstance.Call("runOnUiThread", runOnUI);
        }
    }
}
