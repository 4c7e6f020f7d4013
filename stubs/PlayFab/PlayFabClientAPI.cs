// Stand-in for the PlayFab SDK's PlayFabClientAPI (a plain local backend kept in a JSON file in the data folder or PLAYFAB_DATA).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Each call is answered at the start of the next frame, as a web call would be. Accounts,
    /// display names, user data and statistics live in playfab.json in the folder PLAYFAB_DATA names
    /// (one backend for every device that names it), else in Engine.DataFolder; title data comes
    /// from PlayFab/TitleData.json next to the assembly.
    /// </summary>
    public static class PlayFabClientAPI
    {
        private class Account
        {
            public string DisplayName { get; set; }
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
        }

        private class ServerState
        {
            /// <summary>Login identity (e.g. "AndroidDevice:" + device id) to PlayFabId.</summary>
            public Dictionary<string, string> Logins { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, Account> Accounts { get; set; } = new Dictionary<string, Account>();
        }

        private static string _playFabId;
        private static string _sessionStatePath;

        static PlayFabClientAPI()
        {
            Engine.Resetting += () => _playFabId = null;
        }

        private static string StatePath
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("PLAYFAB_DATA") ?? Engine.DataFolder, "playfab.json"); }
        }

        /// <summary>
        /// A session belongs to the data folder it was opened in.
        /// </summary>
        public static bool IsClientLoggedIn()
        {
            return _playFabId != null && _sessionStatePath == StatePath;
        }

        /// <summary>
        /// The customData argument is ignored here and in every other call of this stub, while the
        /// SDK hands it back on both the result and the error.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("AndroidDevice:" + request.AndroidDeviceId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // PlayFab asks Facebook whose token it is; here that is the Facebook stand-in's session.
            if (!FB.IsLoggedIn || request.AccessToken != FB.AccessToken)
                Engine.Post(() => errorCallback(Error(400, "BadRequest", PlayFabErrorCode.InvalidFacebookToken, "The Facebook access token is not valid")));
            else
                Login("Facebook:" + FB.UserId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("GameCenter:" + request.PlayerId, request.CreateAccount, resultCallback, errorCallback);
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // The title display name goes into Username here, whereas the service returns the
            // account's username there and keeps the display name in AccountInfo.TitleInfo.
            Call(resultCallback, errorCallback, (state, account) =>
                new GetAccountInfoResult { AccountInfo = new UserAccountInfo { Username = account.DisplayName } });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // The name is stored exactly as sent, with no length limit and no check that another
            // account already uses it, although the service enforces both.
            Call(resultCallback, errorCallback, (state, account) =>
            {
                account.DisplayName = request.DisplayName;
                Save(state);
                return new UpdateUserTitleDisplayNameResult();
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, (state, account) =>
                new GetUserDataResult { Data = account.Data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value }) });
        }

        /// <summary>
        /// Only the keys sent are changed.
        /// </summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, (state, account) =>
            {
                foreach (var pair in request.Data)
                    account.Data[pair.Key] = pair.Value;
                Save(state);
                return new UpdateUserDataResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, (state, account) =>
            {
                string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json"));
                return new GetTitleDataResult { Data = JsonSerializer.Deserialize<Dictionary<string, string>>(json) };
            });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, (state, account) =>
                new GetPlayerStatisticsResult { Statistics = account.Statistics.Select(pair => new StatisticValue { StatisticName = pair.Key, Value = pair.Value }).ToList() });
        }

        /// <summary>
        /// The accounts that have the statistic, highest value first.
        /// </summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(resultCallback, errorCallback, (state, account) => new GetLeaderboardResult
            {
                Leaderboard = state.Accounts.Values
                    .Where(player => player.Statistics.ContainsKey(request.StatisticName))
                    .OrderByDescending(player => player.Statistics[request.StatisticName])
                    .Take(request.MaxResultsCount)
                    .Select(player => new PlayerLeaderboardEntry { DisplayName = player.DisplayName, StatValue = player.Statistics[request.StatisticName] })
                    .ToList()
            });
        }

        /// <summary>
        /// The one cloud function, UpdateUserStatistic(statistic name, value), keeps the higher of
        /// the stored and the sent value and returns the kept one.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            if (request.FunctionName != "UpdateUserStatistic")
            {
                Engine.Post(() => errorCallback(Error(400, "BadRequest", PlayFabErrorCode.CloudScriptNotFound, "No cloud function named " + request.FunctionName)));
                return;
            }

            Call(resultCallback, errorCallback, (state, account) =>
            {
                var arguments = (object[])request.FunctionParameter;
                string statisticName = (string)arguments[0];
                int value = Convert.ToInt32(arguments[1]);
                int stored;
                if (!account.Statistics.TryGetValue(statisticName, out stored) || value > stored)
                    account.Statistics[statisticName] = value;
                Save(state);
                return new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = account.Statistics[statisticName] };
            });
        }

        private static void Login(string identity, bool createAccount, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Engine.Post(() =>
            {
                using FileStream backend = HoldBackend();
                ServerState state = Load();
                string playFabId;
                bool newlyCreated = !state.Logins.TryGetValue(identity, out playFabId);
                if (newlyCreated && !createAccount)
                {
                    errorCallback(Error(400, "BadRequest", PlayFabErrorCode.AccountNotFound, "User not found"));
                    return;
                }
                if (newlyCreated)
                {
                    playFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                    state.Logins[identity] = playFabId;
                    state.Accounts[playFabId] = new Account();
                    Save(state);
                }
                _playFabId = playFabId;
                _sessionStatePath = StatePath;
                resultCallback(new LoginResult { PlayFabId = playFabId, NewlyCreated = newlyCreated });
            });
        }

        /// <summary>
        /// Answers a call that needs a session on the next frame.
        /// </summary>
        private static void Call<TResult>(Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<ServerState, Account, TResult> answer)
        {
            Engine.Post(() =>
            {
                if (!IsClientLoggedIn())
                {
                    errorCallback(Error(401, "Unauthorized", PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method"));
                    return;
                }
                using FileStream backend = HoldBackend();
                ServerState state = Load();
                resultCallback(answer(state, state.Accounts[_playFabId]));
            });
        }

        private static PlayFabError Error(int httpCode, string httpStatus, PlayFabErrorCode error, string message)
        {
            return new PlayFabError { HttpCode = httpCode, HttpStatus = httpStatus, Error = error, ErrorMessage = message };
        }

        /// <summary>
        /// Keeps every other process (and device) out of the backend until the stream is closed.
        /// </summary>
        private static FileStream HoldBackend()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
            while (true)
            {
                try
                {
                    return new FileStream(StatePath + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    Thread.Sleep(10);
                }
            }
        }

        private static ServerState Load()
        {
            return File.Exists(StatePath) ? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(StatePath)) : new ServerState();
        }

        private static void Save(ServerState state)
        {
            File.WriteAllText(StatePath, JsonSerializer.Serialize(state, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }
}
