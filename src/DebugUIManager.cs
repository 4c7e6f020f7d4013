/*
 * Shows a persistent, toggleable debug panel on the left of the screen with Photon ping, room and
 * player details, plus buttons to hide the current room or wipe saved preferences. Each frame
 * Update first recomputes panel and button sizes from the current screen, then reads input, so the
 * corner test and the OnGUI layout both use this frame's dimensions. The panel is toggled by F12
 * or by a four-finger hold with two fingers in the right-hand corner zones. OnGUI draws nothing
 * while the shared _showUI flag is off.
 */
using UnityEngine;

public class DebugUIManager : MonoBehaviour
{
    const float TOUCH_AREA_PERCENTAGE = 0.2f;   // % of the screen corner that is the usable touch area
    const float TIME_TO_SHOW_DEBUG_UI = 0.4f;   // The time touch must be maintained to show the debug UI

    bool _showUI;
    /// <summary>
    /// Counts how many of the four current touches fall in a right-hand corner zone. It is reset
    /// before each count, so it only describes the current frame.
    /// </summary>
    int _validTouches;
    float _screenWidth;
    float _screenHeight;
    float _debugAreaWidth;
    float _debugAreaHeight;
    Vector2 _scrollerPosition;
    /// <summary>
    /// Hold timer in seconds. It is reset to 0 whenever the touch count isn't four, and set
    /// negative after a toggle so a continued hold must last longer before it toggles back.
    /// </summary>
    float _elapsedTimeSinceFirstTouch;
    GUILayoutOption _debugButtonLayoutWidth;
    GUILayoutOption _debugButtonLayoutHeight;

    void Awake()
    {
        _showUI = false;
        // Survives scene loads, so the panel and its toggle state stay available in every scene.
        DontDestroyOnLoad(gameObject);
        _scrollerPosition = Vector2.zero;
    }

    public void Update()
    {
        RefreshDebugUIValues();
        HandleDebugInput();
    }

    void OnGUI()
    {
        if (!_showUI) return;

        // The area spans the full screen height but only the left part of the width. BeginArea and
        // BeginScrollView must each be matched by the End calls at the bottom, which is why the
        // hidden case returns before either one begins.
        GUILayout.BeginArea(new Rect(0, 0, _debugAreaWidth, _debugAreaHeight));
        _scrollerPosition = GUILayout.BeginScrollView(_scrollerPosition);

        var ping = PhotonNetwork.GetPing();

        GUILayout.Label(string.Format("Ping: {0}", ping));

        if (PhotonNetwork.inRoom)
        {
            GUILayout.Label(PhotonNetwork.isMasterClient ? string.Format("I am game host (MC)") : string.Format("I am not the game host"));
            GUILayout.Label(string.Format("Room: {0} {1}/{2}", PhotonNetwork.room.name, PhotonNetwork.room.playerCount, PhotonNetwork.room.maxPlayers));
            GUILayout.Label(string.Format("Is MC online: {0}-Local MC: {1}", PhotonNetwork.isNonMasterClientInRoom, PhotonNetwork.masterClient.isLocal));

            foreach (var item in PhotonNetworkManager.Instance.PlayersInRoom)
            {
                GUILayout.Label(string.Format("Player in room: {0}-{1}-{2}", item.Value.PlayerUserName, item.Key, PhotonNetwork.room.name));
            }

            // When the local player table and the room's own count disagree, only the mismatch
            // warning is shown and the lobby room list is skipped.
            if (PhotonNetworkManager.Instance.PlayersInRoom.Count != PhotonNetwork.room.playerCount)
            {
                GUILayout.Label(string.Format("Number of players do not match. I know of {0} out of {1}.", PhotonNetworkManager.Instance.PlayersInRoom
                        .Count, PhotonNetwork.room.playerCount));
            }
            else
            {
                var rooms = PhotonNetwork.GetRoomList();

                foreach (var room in rooms)
                {
                    GUILayout.Label(string.Format("Room: {0}. Is Open: {1}. Visible: {2}", room.name, room.open, room.visible));
                }
            }

            if (GUILayout.Button("Hide broken race", _debugButtonLayoutWidth, _debugButtonLayoutHeight))
            {
                // Hides the room from lobby listings and closes it to new joins.
                PhotonNetwork.room.visible = false;
                PhotonNetwork.room.open = false;
            }
        }

        if (GUILayout.Button("Delete Player Prefs", _debugButtonLayoutWidth, _debugButtonLayoutHeight))
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }

    void RefreshDebugUIValues()
    {
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        // Example: on a 1920×1080 screen the panel is about 548.6 wide, and the buttons are about
        // 466.3 wide and 135 high.
        _debugAreaWidth = _screenWidth / 3.5f;
        _debugAreaHeight = _screenHeight;
        _debugButtonLayoutWidth = GUILayout.Width(_debugAreaWidth * 0.85f);
        _debugButtonLayoutHeight = GUILayout.Height(_debugAreaHeight / 8);
    }

    void HandleDebugInput()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            ToggleUI();
        }
        // Tap and hold the top right and bottom right corners to activate.
        var touchCount = Input.touchCount;

        // Example on 1920×1080: a touch counts if x ≥ 1536 and either y ≤ 216 or y ≥ 864. Touch y
        // starts at the bottom of the screen, so these are the bottom-right and top-right zones.
        if (touchCount == 4)
        {
            _validTouches = 0;

            foreach (var touch in Input.touches)
            {
                var position = touch.position;

                if (position.x >= _screenWidth * (1 - TOUCH_AREA_PERCENTAGE) && position.y <= _screenHeight * TOUCH_AREA_PERCENTAGE)
                {
                    _validTouches++;
                }
                else if (position.x >= _screenWidth * (1 - TOUCH_AREA_PERCENTAGE) && position.y >= _screenHeight * (1 - TOUCH_AREA_PERCENTAGE))
                {
                    _validTouches++;
                }
            }

            // Exactly two of the four touches must qualify. On frames where four fingers stay down
            // but the count differs, the timer keeps its value rather than resetting.
            if (_validTouches == 2)
            {
                _elapsedTimeSinceFirstTouch += Time.deltaTime;

                if (_elapsedTimeSinceFirstTouch > TIME_TO_SHOW_DEBUG_UI)
                {
                    ToggleUI();

                    // Starting again from -2 means the same hold must last another 2.4 seconds (2
                    // + 0.4) before it toggles the panel back.
                    _elapsedTimeSinceFirstTouch = -2;
                }
            }
        }
        else
        {
            _elapsedTimeSinceFirstTouch = 0;
        }
    }

    void ToggleUI()
    {
        _showUI = !_showUI;
    }
}
