/*
 * The loading panel: shown and hidden by activating its object, with a trace line of text.
 */
using UnityEngine;
using UnityEngine.UI;

public class game_loader : MonoBehaviour
{
	public Text TraceText;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void HideFast()
	{
		gameObject.SetActive(false);
	}

	public void trace(string text = "")
	{
		TraceText.text = text;
	}
}
