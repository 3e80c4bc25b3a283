/*
 * Writes log text into a read-only input field through a static instance that Awake sets, so any
 * script can call Log. Calls made while no instance exists are dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FBLog : MonoBehaviour {
	private static FBLog sCurrent = null;

	public static FBLog Current {
		get { return sCurrent; }
	}

	public InputField inputField = null;

	public static void Log(string text, bool newline=true)
	{
		if (null != sCurrent) {
			sCurrent.Append(text, newline);
		}
	}

	void Awake() {
		sCurrent = this;

		if (null == inputField) {
			inputField = GetComponent<InputField>();
		}
		inputField.readOnly = true;
	}

	public void Append(string text, bool newline=true)
	{
		if(newline) {
			inputField.text += text + "\n";
		}else {
			inputField.text += text;
		}
		// The caret moves to the end after a 0.05-second delay, not at once.
		StartCoroutine(MoveTextEnd());
	}

	public void Clear() {
		inputField.text = string.Empty;
	}

	protected IEnumerator MoveTextEnd() {
		yield return new WaitForSeconds(0.05f);
		inputField.MoveTextEnd(true);
	}
}
