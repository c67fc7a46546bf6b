using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// Static helpers shared by the modes.
/// </summary>
public static class FScript {

	/// <summary>
	/// Plays a sound effect when effects are on (bit 1 of _SOUND).
	/// </summary>
	public static void _play(AudioClip clip)
	{
		if ((PlayerPrefs.GetInt(GameLoad._SOUND) & 2) != 0)
		{
			AudioCtr.instance.audioSo.PlayOneShot(clip);
		}
	}

	/// <summary>
	/// The GameObject of the collider on layer layerName at point, or null.
	/// </summary>
	public static GameObject _checkLayer(Vector2 point, string layerName)
	{
		Collider2D col = Physics2D.OverlapPoint(point, 1 << LayerMask.NameToLayer(layerName));
		if (col != null)
		{
			return col.gameObject;
		}
		return null;
	}

	/// <summary>
	/// The sum of the stars stored in the three puzzle status strings.
	/// </summary>
	public static int allStar()
	{
		int sum = 0;
		string[] keys = { GameLoad._STATUSEASY, GameLoad._STATUSMEDIUM, GameLoad._STATUSHARD };
		for (int k = 0; k < keys.Length; k++)
		{
			if (PlayerPrefs.GetString(keys[k]) == string.Empty) continue;
			string[] ar = PlayerPrefs.GetString(keys[k]).Split(char.Parse(","));
			for (int i = 0; i < ar.Length; i++)
			{
				sum += int.Parse(ar[i]);
			}
		}
		return sum;
	}

	public static string arrJoin<T>(T[] arr, string separator)
	{
		return string.Join(separator, arr);
	}

	/// <summary>
	/// Shuffles the array in place (Fisher-Yates with UnityEngine.Random).
	/// </summary>
	public static void ShuffleArray<T>(T[] arr)
	{
		for (int i = arr.Length - 1; i > 0; i--)
		{
			int r = Random.Range(0, i + 1);
			T tmp = arr[i];
			arr[i] = arr[r];
			arr[r] = tmp;
		}
	}

	/// <summary>
	/// A new array of the entries that are not null, in the same order.
	/// </summary>
	public static GameObject[] removeArrNull(GameObject[] arr)
	{
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < arr.Length; i++)
		{
			if (arr[i] != null) list.Add(arr[i]);
		}
		return list.ToArray();
	}

	/// <summary>
	/// A new array without repeated entries, each kept at its first place.
	/// </summary>
	public static GameObject[] removeArrDuplicated(GameObject[] arr)
	{
		List<GameObject> list = new List<GameObject>();
		for (int i = 0; i < arr.Length; i++)
		{
			if (!list.Contains(arr[i])) list.Add(arr[i]);
		}
		return list.ToArray();
	}
}
