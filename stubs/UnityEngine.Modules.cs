// Stand-in for the Unity engine's UI, event system, scene manager and web requests, with only the
// members that this project calls. Unity itself is not rebuilt; scenes are not written.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// There is no pointer here: nothing is under it unless a test sets pointer_over_ui.
	/// </summary>
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public bool pointer_over_ui = false;

		private void Awake()
		{
			current = this;
		}

		public bool IsPointerOverGameObject()
		{
			return pointer_over_ui;
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			if(pointer_over_ui)
			{
				raycastResults.Add(new RaycastResult());
			}
		}
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		public string name;
	}

	/// <summary>
	/// Loading a scene prints and records its name.
	/// </summary>
	public static class SceneManager
	{
		private static string active_scene = "";

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Console.WriteLine("LoadScene " + sceneName);

			active_scene = sceneName;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			LoadScene(sceneName);

			return new AsyncOperation();
		}

		public static Scene GetActiveScene()
		{
			return new Scene { name = active_scene };
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text = "";
	}

	/// <summary>
	/// A real request through System.Net.Http, sent off the main thread; isDone tells its end.
	/// </summary>
	public class UnityWebRequest : IDisposable
	{
		private static HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

		private HttpMethod method;
		private string url;
		private WWWForm form;
		private Task task = null;

		public DownloadHandler downloadHandler = new DownloadHandler();
		public string error = null;
		public bool isNetworkError = false;
		public bool isHttpError = false;

		public bool isDone { get { return task != null && task.IsCompleted; } }

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest { method = HttpMethod.Get, url = uri };
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest { method = HttpMethod.Post, url = uri, form = formData };
		}

		public void SendWebRequest()
		{
			task = Task.Run(send);
		}

		/// <summary>
		/// Releases the download handler; its text can't be read after this.
		/// </summary>
		public void Dispose()
		{
			downloadHandler = null;
		}

		private async Task send()
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(method, url);

				if(form != null)
				{
					request.Content = new FormUrlEncodedContent(form.fields);
				}

				HttpResponseMessage response = await client.SendAsync(request);

				downloadHandler.text = await response.Content.ReadAsStringAsync();

				if((int) response.StatusCode >= 400)
				{
					isHttpError = true;
					error       = "HTTP/1.1 " + (int) response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch(Exception e)
			{
				isNetworkError = true;
				error          = e.Message;
			}
		}
	}
}
