using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// The bundle is a JSON object of rows, row key to JSON object, that the server names by a version.
/// </summary>
public class game_bundle : MonoBehaviour
{
	public bool progress = false;

	private JSONObject rows = null;

	public bool need_update(string version)
	{
		return version != vars.bundleversion() || rows == null;
	}

	/// <summary>
	/// Loads the bundle through app.load, so that it is cached. A failed load keeps the old version.
	/// </summary>
	public void update_url(string version)
	{
		progress = true;

		app.load(vars.baseurl() + "bundle/" + version, (game_cache_file file) =>
		{
			JSONObject json = file == null ? null : JSONObject.Parse(file.text);

			if(json != null)
			{
				rows = json;
				vars.bundleversion(version);
			}

			progress = false;
		});
	}

	public JSONObject get_row(string key)
	{
		return rows == null ? null : rows.GetObject(key);
	}
}
