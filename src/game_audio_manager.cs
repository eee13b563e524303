using UnityEngine;

public class game_audio_manager : MonoBehaviour
{
	/// <summary>
	/// app.Awake mutes the listener while the app boots.
	/// </summary>
	public void StartApp()
	{
		AudioListener.volume = 1f;
	}
}
