// Stand-in for the game's server, which is not rebuilt: an HttpListener on 127.0.0.1 that answers
// each action with the reply that its replies hold for it, and GET bundle/<version> with a bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Boomlagoon.JSON;

public class server
{
	public string url;
	public JSONObject replies;
	public List<JSONObject> requests = new List<JSONObject>();
	public List<string> gets = new List<string>();

	private HttpListener listener = new HttpListener();

	public server(JSONObject replies)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint) free.LocalEndpoint).Port;
		free.Stop();

		this.replies = replies;
		url          = "http://127.0.0.1:" + port + "/";

		listener.Prefixes.Add(url);
		listener.Start();
		listener.BeginGetContext(answer, null);
	}

	public void stop()
	{
		listener.Close();
	}

	/// <summary>
	/// The decoded requests of one action.
	/// </summary>
	public JSONObject[] received(string action)
	{
		lock(requests)
		{
			return requests.Where(request => request.GetString("action") == action).ToArray();
		}
	}

	private void answer(IAsyncResult result)
	{
		HttpListenerContext context;

		try
		{
			context = listener.EndGetContext(result);
			listener.BeginGetContext(answer, null);
		}
		catch(Exception)
		{
			return;
		}

		string body = "";
		string path = context.Request.Url.AbsolutePath;

		if(context.Request.HttpMethod == "GET")
		{
			lock(requests)
			{
				gets.Add(path);
			}

			Console.WriteLine("server GET " + path);

			JSONObject bundles = replies.GetObject("bundles");
			string     version = path.Substring(path.LastIndexOf('/') + 1);

			if(path.EndsWith("/bundle/" + version) && bundles != null && bundles.ContainsKey(version))
			{
				body = bundles.GetObject(version).ToString();
			}
			else
			{
				context.Response.StatusCode = 404;
			}
		}
		else
		{
			string     form    = new StreamReader(context.Request.InputStream).ReadToEnd();
			JSONObject request = JSONObject.Parse(helper.unpackdata(HttpUtility.ParseQueryString(form)["data"]));
			string     action  = request.GetString("action");

			lock(requests)
			{
				requests.Add(request);
			}

			Console.WriteLine("server " + action + " " + request);

			JSONObject reply = new JSONObject();

			if(replies.ContainsKey(action))
			{
				foreach(KeyValuePair<string, JSONValue> entry in replies.GetObject(action))
				{
					reply.Add(entry.Key, entry.Value);
				}
			}

			if(request.GetString("apptoken") == "")
			{
				reply.Add("apptoken", Guid.NewGuid().ToString("N"));
			}

			body = helper.packdata(reply.ToString());
		}

		byte[] bytes = Encoding.UTF8.GetBytes(body);

		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}
}
