// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table: a dictionary that answers null for a missing key).
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            return "{" + string.Join(", ", this.Select(pair => pair.Key + "=" + pair.Value)) + "}";
        }
    }
}
