using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match-over screen (hidden until shown): the place reached out of the total, and playing again.
/// </summary>
public class MenuMatchOverMP : MonoBehaviour
{
	static MenuMatchOverMP instance;

	[SerializeField] private Text placeText;
	[SerializeField] private Text totalText;

	public static MenuMatchOverMP Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public void Populate(int place, int total)
	{
		gameObject.SetActive(true);
		placeText.text = "#" + place;
		totalText.text = "/" + total;
	}

	public void PlayAgain(object sender, bool offline)
	{
		gameObject.SetActive(false);
		NetworkManagerWiz.Instance().JoinRandomGame(offline);
	}
}
