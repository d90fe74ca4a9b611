/*
 * Converts JSON arrays to and from C# arrays. JsonUtility cannot handle a top-level array, so the
 * array is wrapped in an object with an Items field.
 */
using UnityEngine;
using System;

public static class JsonHelper {

	/// <summary>
	/// The doubled braces are format escapes: "[1,2]" becomes { "Items": [1,2]}.
	/// </summary>
	private static readonly string helperFormat = "{{ \"Items\": {0}}}";

	[Serializable]
	private class Wrapper <T>
	{
		public T[] Items;
	}

	public static T[] FromJson<T>(string json)
	{
        // Resets a shared builder before reuse, so leftover text from an earlier use is cleared.
        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat(helperFormat, json);
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>> (GameUtils.tempStringBuilder.ToString());
		return wrapper.Items;
	}

	public static string ToJson<T>(T[] array)
	{
		Wrapper<T> wrapper = new Wrapper<T> ();
		wrapper.Items = array;
		return JsonUtility.ToJson (wrapper);
	}

	public static string ToJson<T>(T[] array, bool prettyPrint)
	{
		Wrapper<T> wrapper = new Wrapper<T> ();
		wrapper.Items = array;
		return JsonUtility.ToJson (wrapper, prettyPrint);
	}
}
