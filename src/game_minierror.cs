/*
 * An error panel that shows a text and, when closed, runs the callback given to Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class game_minierror : MonoBehaviour
{
	public Text ErrorText;

	private System.Action callback = null;

	public void Show(string text, System.Action callback)
	{
		ErrorText.text = text;
		this.callback  = callback;

		gameObject.SetActive(true);
	}

	/// <summary>
	/// The panel's button.
	/// </summary>
	public void Close()
	{
		// Hiding first lets a callback that calls Show again leave the panel open.
		gameObject.SetActive(false);

		if(callback != null)
		{
			callback();
		}
	}
}
