// Stand-in for Firebase Cloud Messaging (push messages): a handler of TokenReceived is handed this
// device's registration token after start, and a test delivers a push message with deliver().
using System;
using UnityEngine;

namespace Firebase.Messaging
{
	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token;
	}

	public class MessageReceivedEventArgs : EventArgs
	{
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add    { engine_loop.post(() => value(null, new TokenReceivedEventArgs { Token = "push-" + SystemInfo.deviceUniqueIdentifier })); }
			remove { }
		}

		public static void deliver()
		{
			if(MessageReceived != null)
			{
				MessageReceived(null, new MessageReceivedEventArgs());
			}
		}
	}
}
