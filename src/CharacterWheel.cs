using System;
using System.Collections;
using UnityEngine;

// The wheel of player skins; a bought skin or pack unlocks its heads (PlayerPrefs "unlocked_<head>").
public class CharacterWheel : MonoBehaviour
{
	[Serializable]
	public class Skin
	{
		public string head;
		public string productId;
	}

	public static CharacterWheel Instance;
	[SerializeField] private Skin[] skins;

	void Awake()
	{
		Instance = this;
	}

	public void ProcessIAP(string productId)
	{
		foreach (var s in skins)
		{
			if (s.productId == productId) PlayerPrefs.SetInt("unlocked_" + s.head, 1);
		}
	}

	// A frame after the store closes, turns the wheel so the selected head faces front.
	public IEnumerator SnapToSelectedCharacter()
	{
		yield return null;
		int i = Math.Max(0, Array.FindIndex(skins, s => s.head == PlayerPrefs.GetString("selectedHead")));
		transform.localRotation = Quaternion.Euler(0, -360f * i / skins.Length, 0);
	}
}
