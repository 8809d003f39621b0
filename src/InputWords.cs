/*
 * Types a TextMesh's text one character at a time, about ten a second, while the static
 * startTyping is set. Clearing it makes the next start re-read the text from empty.
 */
using UnityEngine;
using System.Collections;

public class InputWords : MonoBehaviour
{
	public static bool startTyping = false;
	private TextMesh wordsTextMesh;
	private string words;
	private int nowLength = -1;
	private float time = 0.0f;
	private float fps = 10.0f;

	void Update ()
	{
		if (!startTyping) {
			//重置，下次从头开始打字
			nowLength = -1;
			return;
		}
		if (nowLength < 0) {
			wordsTextMesh = GetComponent<TextMesh> ();
			words = wordsTextMesh.text;
			nowLength = 0;
			time = 0;
		}
		time += Time.deltaTime;
		if (time >= 1f / fps && nowLength < words.Length) {
			nowLength++;
			time = 0;
		}
		wordsTextMesh.text = words.Substring (0, nowLength);
	}
}
