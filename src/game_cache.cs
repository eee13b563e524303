using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloaded files, kept in a folder of Application.persistentDataPath under a hash of their url.
/// </summary>
public class game_cache : MonoBehaviour
{
	private string folder()
	{
		return Path.Combine(Application.persistentDataPath, "cache");
	}

	/// <summary>
	/// Hands the callback the file from the cache, or downloads and stores it first; null when the
	/// download fails.
	/// </summary>
	public void load(string url, System.Action<game_cache_file> callback)
	{
		StartCoroutine(load_coroutine(url, callback));
	}

	private IEnumerator load_coroutine(string url, System.Action<game_cache_file> callback)
	{
		game_cache_file file = new game_cache_file();
		file.url             = url;
		file.path            = Path.Combine(folder(), Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))));

		if(!File.Exists(file.path))
		{
			UnityWebRequest www = UnityWebRequest.Get(url);

			www.SendWebRequest();

			while(!www.isDone)
			{
				yield return null;
			}

			if(www.isNetworkError || www.isHttpError)
			{
				www.Dispose();
				callback(null);
				yield break;
			}

			Directory.CreateDirectory(folder());
			File.WriteAllText(file.path, www.downloadHandler.text);
			www.Dispose();
		}

		file.text = File.ReadAllText(file.path);

		callback(file);
	}

	public void clear()
	{
		if(Directory.Exists(folder()))
		{
			Directory.Delete(folder(), true);
		}
	}
}
