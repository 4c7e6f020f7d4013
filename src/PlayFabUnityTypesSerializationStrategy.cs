/*
 * Extends PlayFab's JSON serializer so Unity Vector3 and Quaternion values travel as plain float
 * arrays, [x,y,z] and [x,y,z,w]. Writing and reading use the same component order, so a value
 * written here reads back unchanged. All other types go to the base strategy.
 */
using System;
using PlayFab.Internal;
using UnityEngine;
using Object = System.Object;

internal class PlayFabUnityTypesSerializationStrategy : PlayFabUtil.MyJsonSerializerStrategy
{
    protected override bool TrySerializeKnownTypes(Object input, out Object output)
    {
        if (input != null)
        {
            if (input is Vector3)
            {
                var vec = (Vector3)input;
                output = new float[] {vec.x, vec.y, vec.z};
                return true;
            }
            if (input is Quaternion)
            {
                var rot = (Quaternion)input;
                output = new float[] {rot.x, rot.y, rot.z, rot.w};
                return true;
            }
        }
        // Null input and any type not matched above are handled by the base strategy.
        return base.TrySerializeKnownTypes(input, out output);
    }

    public override Object DeserializeObject(Object value, Type type)
    {
        if (type == typeof(Vector3))
        {
            // Requires the JSON value to read as a float array with at least three entries (four
            // for Quaternion). A shorter array throws on indexing.
            var raw = (float[])base.DeserializeObject(value, typeof(float[]));
            return new Vector3(raw[0], raw[1], raw[2]);
        }
        if (type == typeof(Quaternion))
        {
            var raw = (float[])base.DeserializeObject(value, typeof(float[]));
            return new Quaternion(raw[0], raw[1], raw[2], raw[3]);
        }
        return base.DeserializeObject(value, type);
    }
}
