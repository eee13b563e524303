/*
 * Shows or hides the message panel with the text stored in vars.message.
 */
using UnityEngine;
using UnityEngine.UI;

public class game_message : MonoBehaviour
{
	public Text MessageText;

	public void SetMessage(bool show)
	{
		MessageText.text = vars.message();

		gameObject.SetActive(show);
	}
}
