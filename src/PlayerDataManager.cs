/*
 * Keeps one persistent object that signs the player in to PlayFab and moves their data between the
 * server and the game. Facebook sign-in is started from Update once the Facebook SDK reports a
 * login, while Android device and Game Center sign-in are started by callers. Each success stores
 * the PlayFab id, prompts new accounts for a name, then requests account info and statistics.
 * Account info chains on to career user data and title data, which fills series names and may
 * force an update screen. Race times travel as offset integers, built by GetTimeToStore on upload
 * and decoded by GetRealTimeFromStoredInt on download.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDataManager : MonoBehaviour
{
    /// <summary>
    /// Shared by both time conversions; subtracting from it makes a faster time give a larger
    /// stored number. Changing it makes values stored earlier decode to different times.
    /// </summary>
    public static float SortOffset = 1000.0f;

    public const string TITLE_ID = "YOUR_PLAYFAB_TITLE_ID";
    /// <summary>
    /// Set in Awake, so it is null until an instance has woken, and each later instance that wakes
    /// replaces it.
    /// </summary>
    public static PlayerDataManager Instance { get { return _instance; } }
    public string PlayFabId { get; private set; }
    /// <summary>
    /// Best race times in seconds, keyed by statistic name when loaded from the server and by the
    /// leaderboard key when updated locally.
    /// </summary>
    public Dictionary<string, float> MyPlayerStatistics { get; private set; }

    /// <summary>
    /// Keeps Update from sending a second Facebook login while one is in flight; each login
    /// callback clears it.
    /// </summary>
    private bool _isLoggingIn;
    private static PlayerDataManager _instance;
    private LoginWithFacebookRequest _loginWithFacebookRequest;
    private Action _onSuccessUpdatingLeaderboardCallBack;
    private ErrorCallback _onFailedUpdatingLeaderboard;

    private void Awake()
    {
        _instance = this;
        // Keeps this object and its statistics alive across scene loads.
        DontDestroyOnLoad(gameObject);

        MyPlayerStatistics = new Dictionary<string, float>();
    }

    private void Update()
    {
        // Nothing to do once logged in or while a request is pending. After a failure the flag is
        // cleared, so a later frame tries again while Facebook stays logged in.
        if (PlayFabClientAPI.IsClientLoggedIn() || _isLoggingIn)
            return;

        if (!FB.IsLoggedIn)
            return;

        Debug.LogWarning("PlayerDataManager.Update() - Connecting to playfab using Facebook here..");

        // Set before the request goes out so the following frames return early.
        _isLoggingIn = true;
        // CreateAccount lets the first Facebook login create a PlayFab account, which the result
        // reports as NewlyCreated.
        _loginWithFacebookRequest = new LoginWithFacebookRequest
        {
            TitleId = TITLE_ID,
            CreateAccount = true,
            AccessToken = FB.AccessToken
        };

        PlayFabClientAPI.LoginWithFacebook(_loginWithFacebookRequest, OnSuccessPlayFabLogin, OnFailedPlayfabLogin);
    }

    public void LoginWithAndroidDeviceId()
    {
        _isLoggingIn = true;

        // Uses Unity's device identifier as the Android device id, and creates an account on first
        // use.
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest
        {
            CreateAccount = true,
            TitleId = TITLE_ID,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier
        };
        PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnSuccessLoginWithAndroidDeviceId, OnFailedLoginWithAndroidDeviceId);
    }

    private void OnSuccessLoginWithAndroidDeviceId(LoginResult result)
    {
        _isLoggingIn = false;
        PlayFabId = result.PlayFabId;

        Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessLoginWithAndroidDeviceId() - Success logging in to PF with Android Device Id.. New account: {0} {1}.", result.NewlyCreated, result.PlayFabId));

        // A new account has no stored name, so the player is also asked for a name. Every account
        // goes through GetAccountInfo, which then loads player and title data.
        if (result.NewlyCreated)
        {
            // The name check reads the locally held user name, before GetAccountInfo replaces it
            // with the server's in its callback.
            UIController.Instance.EnterNameUIInstance.Show(true, string.IsNullOrEmpty(MyPlayer.Instance.RacerProfileInstance.PlayerUserName));
            Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessLoginWithAndroidDeviceId() - This is a new account"));
        }
        GetAccountInfo();

        // This sign-in path is the only one here that also connects to Photon.
        PhotonNetworkManager.Instance.ConnectToPhotonWithAndroidDeviceId();
        // Statistics are requested alongside account info, and the two replies may arrive in
        // either order.
        GetPlayerStatistics();
    }

    private void OnFailedLoginWithAndroidDeviceId(PlayFabError error)
    {
        _isLoggingIn = false;
        Debug.LogWarning(string.Format("PlayerDataManager.OnFailedLoginWithAndroidDeviceId() - Failed logging in to PF with Android Device Id. Error: {0}.", error));
    }

    /// <summary>
    /// The playerId comes from the caller and is passed to PlayFab as the Game Center player id.
    /// </summary>
    public void LoginWithGameCenter(string playerId)
    {
        Debug.LogWarning("PlayerDataManager.LoginWithGameCenter() - Logging in with GameCenter...");

        _isLoggingIn = true;

        LoginWithGameCenterRequest request = new LoginWithGameCenterRequest
        {
            CreateAccount = true,
            TitleId = TITLE_ID,
            PlayerId = playerId
        };
        PlayFabClientAPI.LoginWithGameCenter(request, OnSuccessLoginWithGameCenter, OnFailedLoginWithGameCenter);
    }

    private void OnFailedLoginWithGameCenter(PlayFabError error)
    {
        _isLoggingIn = false;
        Debug.LogWarning(string.Format("PlayerDataManager.OnFailedLoginWithGameCenter() - Failed logging in to PF with GC. Error: {0}.", error));
    }

    private void OnSuccessLoginWithGameCenter(LoginResult result)
    {
        _isLoggingIn = false;
        PlayFabId = result.PlayFabId;

        Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessLoginWithGameCenter() - Success logging in to PF with GC. New account: {0} {1}.", result.NewlyCreated, result.PlayFabId));

        if (result.NewlyCreated)
        {
            UIController.Instance.EnterNameUIInstance.Show(true, string.IsNullOrEmpty(MyPlayer.Instance.RacerProfileInstance.PlayerUserName));
            Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessLoginWithGameCenter() - This is a new account"));
        }
        // Same flow as the Android path, without the Photon connection.
        GetAccountInfo();

        GetPlayerStatistics();
    }

    private void OnFailedPlayfabLogin(PlayFabError error)
    {
        _isLoggingIn = false;
        Debug.LogError(string.Format("PlayerDataManager.OnFailedPlayfabLogin() - Failed loggin in {0}- {1} {2} {3} {4}.", error.ErrorDetails, error.Error, error.ErrorMessage, error.HttpCode, error.HttpStatus));
    }

    private void OnSuccessPlayFabLogin(LoginResult result)
    {
        _isLoggingIn = false;
        PlayFabId = result.PlayFabId;

        Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessPlayFabLogin() - Success logging in. New account: {0} {1}.", result.NewlyCreated, result.PlayFabId));

        if (result.NewlyCreated)
        {
            UIController.Instance.EnterNameUIInstance.Show(true, string.IsNullOrEmpty(MyPlayer.Instance.RacerProfileInstance.PlayerUserName));
            Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessPlayFabLogin() - This is a new account"));
        }
        // Same flow again, for the Facebook login started in Update.
        GetAccountInfo();

        GetPlayerStatistics();
    }

    public void UpdateUserDisplayName()
    {
        // Sends the locally held user name as the title display name; nothing is sent before
        // login.
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest
            {
                DisplayName = MyPlayer.Instance.RacerProfileInstance.PlayerUserName
            };

            PlayFabClientAPI.UpdateUserTitleDisplayName(request, SuccessUpdatingDisplayName, FailedUpdatingDisplayName);
        }
        else
        {
            Debug.LogWarning("Cannot updated user display name on PF - we are not logged in yet.");
        }
    }

    private void FailedUpdatingDisplayName(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed updating display name. Error: {0}", error.ErrorMessage));
    }

    private void SuccessUpdatingDisplayName(UpdateUserTitleDisplayNameResult result)
    {
        // The name is saved locally only after the server accepts it, then the bottom HUD is
        // refreshed.
        MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        UIController.Instance.BottomHUDUIInstance.Refresh();
        Debug.LogWarning("Success updating display name - Saving locally.");
    }

    private void GetPlayerStatistics()
    {
        Debug.LogWarning(string.Format("PlayerDataManager.GetPlayerStatistics() - Getting player statistics"));

        PlayFab.ClientModels.GetPlayerStatisticsRequest request = new PlayFab.ClientModels.GetPlayerStatisticsRequest();
        PlayFabClientAPI.GetPlayerStatistics(request, OnSuccessGetUserStatistics, OnFailedGetUserStatistics);
    }

    private void OnFailedGetUserStatistics(PlayFabError error)
    {
        Debug.LogError(string.Format("PlayerDataManager.OnFailedGetUserStatistics() {0} - {1} - {2}", error.Error, error.ErrorDetails, error.ErrorMessage));
    }

    private void OnSuccessGetUserStatistics(GetPlayerStatisticsResult result)
    {
        Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessGetUserStatistics()"));

        // A fresh dictionary replaces the old one, so any entry added by UpdateLocalScore before
        // this reply arrives is dropped.
        MyPlayerStatistics = new Dictionary<string, float>();

        foreach (StatisticValue statistic in result.Statistics)
        {
            // Stored integers are decoded to seconds: 93450000 becomes 1000 − 934.5 = 65.5.
            MyPlayerStatistics.Add(statistic.StatisticName, GetRealTimeFromStoredInt(statistic.Value));
            Debug.Log(string.Format("Stat. {0} - {1} - {2} = {3}s", statistic, statistic.StatisticName, statistic.Value, GetRealTimeFromStoredInt(statistic.Value)));
        }
    }

    private void GetAccountInfo()
    {
        PlayFab.ClientModels.GetAccountInfoRequest request = new PlayFab.ClientModels.GetAccountInfoRequest();
        PlayFabClientAPI.GetAccountInfo(request, OnGetInfoRequestSuccess, OnGetInfoRequestFailure);
    }

    private void OnGetInfoRequestSuccess(GetAccountInfoResult result)
    {
        // Overwrites the local name with the account's Username, then requests player data and
        // title data together, with no order between their replies.
        MyPlayer.Instance.RacerProfileInstance.PlayerUserName = result.AccountInfo.Username;
        GetPlayerData();
        GetTitleData();
    }

    private void OnGetInfoRequestFailure(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed getting account data. Error: {0}", error));
    }

    private void GetTitleData()
    {
        GetTitleDataRequest request = new GetTitleDataRequest();
        PlayFabClientAPI.GetTitleData(request, OnGetTitleDataSuccess, OnGetTitleDataFailed);
    }

    private void OnGetTitleDataSuccess(GetTitleDataResult getTitleDataResult)
    {
        // Every title-data key except the two version keys is treated as a series id mapped to its
        // name; the app is checked against the version key of its own platform.
        CareerModeManager.Instance.SeriesNames = new Dictionary<string, string>();

        foreach (var pair in getTitleDataResult.Data)
        {
            if (pair.Key == DirtTrackinConstants.ANDROID_VERSION_KEY || pair.Key == DirtTrackinConstants.IOS_VERSION_KEY)
            {
                // The iOS player checks the iOS key; every other platform, the editor included,
                // checks the Android key.
                if (pair.Key == (Application.platform == RuntimePlatform.IPhonePlayer ? DirtTrackinConstants.IOS_VERSION_KEY : DirtTrackinConstants.ANDROID_VERSION_KEY))
                    CheckVersion(pair.Value);
            }
            else
                CareerModeManager.Instance.SeriesNames.Add(pair.Key, pair.Value);
        }
    }

    private void CheckVersion(string text)
    {
        Debug.LogWarning(string.Format("PlayerDatamanager.CheckVersion() Comparing: {0} with {1}.", text, DirtTrackinConstants.VersionNumber));
        // Compared part by part as versions; a server text that does not parse never forces the update.
        Version resultVersion;
        // Version compares component by component, so server 1.2.10 counts as newer than app
        // 1.2.9, where a string comparison would say the reverse.
        bool isResultVersionParsed = Version.TryParse(text, out resultVersion);
        Debug.Log(isResultVersionParsed ? string.Format("Success parse: {0}", resultVersion) : string.Format("Failed parsing {0}", text));

        Version currentVersion;
        bool isCurrentVersionParsed = Version.TryParse(DirtTrackinConstants.VersionNumber, out currentVersion);
        Debug.Log(isCurrentVersionParsed ? string.Format("Success parse: {0}", currentVersion) : string.Format("Failed parsing {0}", DirtTrackinConstants.VersionNumber));

        // An equal or newer app version returns here; only an older one switches the UI to the
        // update-required screen.
        if (!isResultVersionParsed || currentVersion >= resultVersion)
        {
            return;
        }

        UIController.Instance.CurrentUIScreen = UIController.UIScreen.AppUpdateRequired;
    }

    private void OnGetTitleDataFailed(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed getting title data. Error: {0}", error));
    }

    private void GetPlayerData()
    {
        GetUserDataRequest request = new GetUserDataRequest();
        // With no keys set, the request returns every user-data entry, including the series and
        // status entries that SavePlayerData writes.
        PlayFabClientAPI.GetUserData(request, OnGotCareerModeDataSuccess, OnGotCareerModeDataFail);
    }

    private void OnGotCareerModeDataSuccess(GetUserDataResult result)
    {
        // The whole user-data map goes to the career manager for parsing.
        CareerModeManager.Instance.ParseCareerPlayerData(result.Data);
    }

    private void OnGotCareerModeDataFail(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed getting player data {0}", error.Error));
    }

    /// <summary>
    /// Writes both career records in one request, so a single success or failure callback covers
    /// both.
    /// </summary>
    public void SavePlayerData(PlayerCareerStatusData playerCareerStatusDataInstance, CareerStageData careerStageData)
    {
        PlayFab.ClientModels.UpdateUserDataRequest request = new PlayFab.ClientModels.UpdateUserDataRequest();

        var careerStageDataToJson = CareerStageData.SerializeToJson(careerStageData);
        Debug.LogWarning("1 ===>> careerStageDataToJson " + careerStageDataToJson);

        var playerCareerStatusDataToJson = PlayerCareerStatusData.SerializeToJson(playerCareerStatusDataInstance);
        Debug.LogWarning("2 ===>> playerCareerStatusDataToJson " + playerCareerStatusDataToJson);        

        Dictionary<string, string> data = new Dictionary<string, string>();
        // The stage record is keyed by its series id, so each series keeps its own entry and
        // saving again overwrites it.
        data.Add(careerStageData.SeriesId, careerStageDataToJson);
        data.Add(DirtTrackinConstants.CareerStatusDataKey, playerCareerStatusDataToJson);

        request.Data = data;
        PlayFabClientAPI.UpdateUserData(request, OnUpdateUserDataRequestSuccess, OnUpdateUserDataRequestFail);
    }

    public void SetCompletedCareerMode()
    {
        PlayFab.ClientModels.UpdateUserDataRequest request = new PlayFab.ClientModels.UpdateUserDataRequest();

        Dictionary<string, string> data = new Dictionary<string, string>();
        // bool.ToString gives the text True, which is what this key holds on the server.
        data.Add(DirtTrackinConstants.CompletedCareerMode, true.ToString());

        request.Data = data;
        PlayFabClientAPI.UpdateUserData(request, OnUpdateUserDataRequestSuccess, OnUpdateUserDataRequestFail);
    }

    private void OnUpdateUserDataRequestSuccess(UpdateUserDataResult result)
    {
        Debug.Log("Success updating player data " + result.ToString());
    }

    private void OnUpdateUserDataRequestFail(PlayFabError error)
    {
        Debug.LogError("Failed updating player data " + error.Error);
    }

    public void GetLeaderBoardData(DirtTrackinConstants.RaceTrack raceTrackName, DirtTrackinConstants.CarType carType, Action<GetLeaderboardResult> onGotLeaderboardSuccess, Action<PlayFabError> onFailedGettingLeaderboard)
    {
        // Track and car map to one statistic name, the same one the upload path uses.
        string statisticName = RaceHelpers.GetStatisticName(raceTrackName, carType);

        // Asks for at most 25 entries; the caller's callbacks receive the raw result, so stored
        // values reach them undecoded.
        GetLeaderboardRequest request = new GetLeaderboardRequest
        {
            StatisticName = statisticName,
            MaxResultsCount = 25
        };

        Debug.LogWarning(string.Format("PlayerDataManager.GetLeaderBoardData() - Getting leaderboard data from {0}.", statisticName));

        PlayFabClientAPI.GetLeaderboard(request, onGotLeaderboardSuccess, onFailedGettingLeaderboard);
    }

    /// <summary>
    /// Inverse of GetTimeToStore: divide by 100000, then subtract from SortOffset. Example:
    /// 93450000 → 934.5 → 65.5 seconds.
    /// </summary>
    public static float GetRealTimeFromStoredInt(int time)
    {
        float realResult = (float)time / 100000;
        realResult = SortOffset - realResult;
        return realResult;
    }

    /// <summary>
    /// Returns true when the time becomes the new best. An existing positive record smaller than
    /// the new time is kept and false is returned; a record of zero or below, an equal time or a
    /// missing key lets the new time in. Example: record 62.0 with a race of 64.5 gives false; a
    /// race of 60.0 replaces it and gives true.
    /// </summary>
    public bool UpdateLocalScore(float fastestInThisRace)
    {
        if (MyPlayerStatistics.ContainsKey(RaceHelpers.GetLeaderboardKey()))
        {
            float oldRecord = MyPlayerStatistics[RaceHelpers.GetLeaderboardKey()];
            if (oldRecord > 0 && oldRecord < fastestInThisRace)
            {
                return false;
            }

            MyPlayerStatistics[RaceHelpers.GetLeaderboardKey()] = fastestInThisRace;
        }
        else
        {
            MyPlayerStatistics.Add(RaceHelpers.GetLeaderboardKey(), fastestInThisRace);
        }

        return true;
    }

    public float GetRecordForTrackAndCar()
    {
        if (MyPlayerStatistics.ContainsKey(RaceHelpers.GetLeaderboardKey()))
        {
            return MyPlayerStatistics[RaceHelpers.GetLeaderboardKey()];
        }

        // −1 marks a missing record and differs from any positive time.
        return -1.0f;
    }

    /// <summary>
    /// Encodes a time for the leaderboard: subtract from SortOffset, scale by 100000, truncate to
    /// int. 65.5 s gives 934.5 × 100000 = 93450000 and 64.0 s gives 93600000, so the faster time
    /// stores larger.
    /// </summary>
    private int GetTimeToStore(float time)
    {
        Debug.Log(string.Format("GetTimeToStore: {0}", time));

        float offsetTime = SortOffset - time;
        offsetTime *= 100000;
        int finalTime = (int)offsetTime;

        Debug.Log(string.Format("Return GetTimeToStore: {0}", finalTime));

        return finalTime;
    }


    /// <summary>
    /// Uploads through a cloud script rather than a direct statistic update, passing the statistic
    /// name and the encoded time.
    /// </summary>
    public void UpdateLeaderboardDataCloudScriptRequest(DirtTrackinConstants.RaceTrack raceTrackName, DirtTrackinConstants.CarType carType, float time)
    {
        string statisticName = RaceHelpers.GetStatisticName(raceTrackName, carType);

        Debug.Log(string.Format("PlayerDataManager.UpdateLeaderboardDataCloudScriptRequest() - Attempting to store {0} for {1} on server... ", time, statisticName));

        // Order matters: the script receives the name first and the encoded integer second.
        var inputValue = new List<object>(2) { statisticName, GetTimeToStore(time) };

        var request = new ExecuteCloudScriptRequest   // PlayFab's REQUEST object for running CloudScripts
        {
            FunctionName = CloudScriptCalls.UpdateUserStatistic.ToString(),  // Arbitrary function name (must exist in your uploaded cloud.js file)
            FunctionParameter = inputValue.ToArray() // The parameter provided to your function
        };
        PlayFabClientAPI.ExecuteCloudScript(request,
            OnSuccessUpdatingLeaderboard,   // Callback function for when the function returns successfully
            OnFailedUpdatingLeaderboard,    // Callback for when a call fails outright
            null
        );
    }

    /// <summary>
    /// Each member's name is sent as the cloud script function name, so renaming a member changes
    /// which script is called.
    /// </summary>
    public enum CloudScriptCalls
    {
        UpdateUserStatistic
    }

    private void OnSuccessUpdatingLeaderboard(ExecuteCloudScriptResult result)
    {
        Debug.LogWarning(string.Format("PlayerDataManager.OnSuccessUpdatingLeaderboard {0} - {1}", result.FunctionName, result.FunctionResult));
        // On success the end-of-race screen reloads its leaderboard data.
        UIController.Instance.EndOfRaceUIInstance.RefreshLeaderboardData();
    }

    private void OnFailedUpdatingLeaderboard(PlayFabError error)
    {
        // Failures are only logged; the end-of-race leaderboard is not refreshed.
        Debug.LogWarning(string.Format("PlayerDataManager.OnFailedUpdatingLeaderboard {0} - {1} - {2} - {3}", error.Error, error.ErrorDetails, error.ErrorMessage, error.HttpCode));
    }
}
