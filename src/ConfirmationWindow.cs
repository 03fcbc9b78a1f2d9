/*
 * Awake makes this the object Instance() returns, which is null until then. Open fills in the
 * message and then shows the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWindow : MonoBehaviour
{
	static ConfirmationWindow _instance;
	[SerializeField] private GameObject window;
	[SerializeField] private Text message;

	void Awake()
	{
		_instance = this;
	}

	public static ConfirmationWindow Instance()
	{
		return _instance;
	}

	public void Open(string text)
	{
		message.text = text;
		window.SetActive(true);
	}
}
