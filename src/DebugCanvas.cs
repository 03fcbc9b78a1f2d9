/*
 * Singleton text log that appends formatted lines and restarts with a single line every 30th call.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCanvas : MonoBehaviour {

	[SerializeField] private Text text;
	static DebugCanvas instance = null;
	static int lineCount;

	void Awake() {
		instance = this;
		DontDestroyOnLoad (this.gameObject);
	}

	public static void LogFormat(string fmt, params System.Object[] args) {
		if (instance == null) {
			return;
		}

		++lineCount;
		// Calls 1 to 29 append; call 30 replaces the text with just that line and resets the
		// count.
		if (lineCount >= 30) {
			instance.text.text = string.Format (fmt, args);
			lineCount = 0;
			return;
		}

		instance.text.text = string.Format ("{0}\n{1}", instance.text.text, string.Format(fmt, args));
	}
}
