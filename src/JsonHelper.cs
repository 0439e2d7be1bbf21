/*
 * Converts arrays to and from JSON with Unity's JsonUtility by passing them through a one-field
 * wrapper object.
 */
using UnityEngine;

public class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        // JsonUtility cannot read a top-level array, so the array is wrapped under the key
        // "array", which must match the Wrapper field name.
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }
    public static string arrayToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.array = array;
        return JsonUtility.ToJson(wrapper);
    }
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
