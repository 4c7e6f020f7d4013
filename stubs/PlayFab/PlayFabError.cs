// Stand-in for the PlayFab SDK's error types (PlayFabError, PlayFabErrorCode, ErrorCallback).
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// Only four codes, numbered from 0, unlike the SDK's many fixed-numbered codes.
    /// </summary>
    public enum PlayFabErrorCode
    {
        NotAuthenticated,
        AccountNotFound,
        InvalidFacebookToken,
        CloudScriptNotFound
    }

    public delegate void ErrorCallback(PlayFabError error);

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public override string ToString()
        {
            return string.Format("{0} {1}: {2} - {3}", HttpCode, HttpStatus, Error, ErrorMessage);
        }
    }
}
