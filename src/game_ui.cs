using UnityEngine;
using UnityEngine.UI;

public class game_ui : MonoBehaviour
{
	public GameObject     GameCanvas;
	public GameObject     LobbyContainer;
	public game_loader    loader;
	public game_message   message;
	public game_minierror minierror;

	public Text UserName;
	public Text UserCash;
	public Text UserGold;
	public Text UserStars;

	public void update_all()
	{
		UserName .text = vars.username();
		UserCash .text = vars.cash ().ToString();
		UserGold .text = vars.gold ().ToString();
		UserStars.text = vars.stars().ToString();
	}

	/// <summary>
	/// The lobby is ready: the loader hides and app.started lets push messages ping.
	/// </summary>
	public void ready()
	{
		loader.HideFast();

		app.started = true;
	}

	public void ui_toggle()
	{
		GameCanvas.SetActive(!GameCanvas.activeSelf);
	}
}
