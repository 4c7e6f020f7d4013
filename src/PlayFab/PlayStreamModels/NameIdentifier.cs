/*
 * Serializable pair of a name and an id.
 */
using System;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class NameIdentifier
    {
        public string Name;
        public string Id;
    }
}
