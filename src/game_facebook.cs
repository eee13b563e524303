/*
 * Starts the Facebook SDK and logs app events through it; LogEvent drops events until
 * initialisation has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class game_facebook : MonoBehaviour
{
	public bool support_login = false;

	public void AwakeFacebook()
	{
		if(FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			// ActivateApp is passed as the init callback, so activation runs once init completes.
			FB.Init(FB.ActivateApp);
		}
	}

	public void LogEvent(string category, string item_name, string item_value, float sum_value)
	{
		if(!FB.IsInitialized)
		{
			return;
		}

		FB.LogAppEvent(category, sum_value, new Dictionary<string, object>() { { item_name, item_value } });
	}
}
