/// <summary>
/// Object that game_cache.load hands to its callback: url, cache path and text.
/// </summary>
public class game_cache_file
{
	public string url;
	public string path;
	public string text;
}
