// Stand-in for the Facebook SDK's FB class (plain sign-in: this device's user, no network).
using System;
using System.Collections.Generic;
using System.IO;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

/// <summary>
/// Facebook session of this device. The user id is the device id; each login gets a fresh access
/// token. The token is kept in the data folder until logout, so Init finds the session again, as the
/// SDK does on a device. Callbacks run on a later frame, as the SDK's do.
/// </summary>
public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = string.Empty;
    public static string AccessToken { get; private set; } = string.Empty;

    static FB()
    {
        Engine.Resetting += () =>
        {
            IsInitialized = false;
            Forget();
        };
    }

    private static string SessionPath
    {
        get { return Path.Combine(Engine.DataFolder, "facebook-session.txt"); }
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse = null)
    {
        IsInitialized = true;
        if (File.Exists(SessionPath))
        {
            SignIn(File.ReadAllText(SessionPath));
        }
        Engine.Post(() => onInitComplete());
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        Engine.Post(() =>
        {
            SignIn(Guid.NewGuid().ToString("N"));
            File.WriteAllText(SessionPath, AccessToken);
            var text = Json.Serialize(new Dictionary<string, object>
            {
                { "is_logged_in", true },
                { "user_id", UserId },
                { "access_token", AccessToken }
            });
            callback(new FBResult(text));
        });
    }

    public static void Logout()
    {
        Forget();
        File.Delete(SessionPath);
    }

    private static void SignIn(string accessToken)
    {
        UserId = SystemInfo.deviceUniqueIdentifier;
        AccessToken = accessToken;
        IsLoggedIn = true;
    }

    private static void Forget()
    {
        IsLoggedIn = false;
        UserId = string.Empty;
        AccessToken = string.Empty;
    }
}

/// <summary>The answer of an FB call: its text (JSON) and an error, null on success.</summary>
public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isGameShown);
    public delegate void FacebookDelegate(FBResult result);
}
