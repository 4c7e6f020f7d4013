// Stand-in for the PlayFab SDK's PlayFab.Internal.PlayFabUtil (its JSON serializer strategy).
using PlayFab.Json;

namespace PlayFab.Internal
{
    public static class PlayFabUtil
    {
        /// <summary>
        /// The SDK's own strategy, which the game's Unity-types strategy extends.
        /// </summary>
        public class MyJsonSerializerStrategy : PocoJsonSerializerStrategy
        {
        }
    }
}
