/*
 * Lets Unity's JsonUtility, which cannot read or write a bare top-level array, handle JSON arrays
 * by wrapping them in an object with a single "array" field.
 */
using UnityEngine;

public class JsonHelper
{
	public static T[] GetJsonArray<T>(string json)
	{
		// The field name here must match Wrapper.array, or the parsed array comes back null.
		string newJson = "{ \"array\": " + json + "}";
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
		return wrapper.array;
	}

	public static string ArrayToJson<T>(T[] array)
	{
		Wrapper<T> wrapper = new Wrapper<T>();
		wrapper.array = array;
		string fullString = JsonUtility.ToJson(wrapper);

		// Cuts out the text from the first '[' to the last ']', leaving just the serialized array,
		// e.g. "[]" for an empty one.
		int startIndex = fullString.IndexOf('[');
		int endIndex = fullString.LastIndexOf(']');
		int charsToKeep = endIndex - startIndex + 1;

		string stringToReturn = fullString.Substring(startIndex, charsToKeep);

		return stringToReturn;
	}
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
