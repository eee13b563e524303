/*
 * Tests bundle and level loading. app.load downloads a bundle URL once, serves the next load from
 * its cache, and gives null for a version the server lacks. A reply naming a new bundle version
 * gets that bundle in place before the call's callback runs. A version that cannot be fetched
 * leaves the current one. LoadLevel and LoadLevelByData build a game_level in scene_level whose
 * objects and owners come from the level data. Error data shows a message and keeps the current
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;
using Xunit;

public class level_tests : game_test
{
	/// <summary>
	/// Bundle 2 is added after boot. The server looks up "bundles" on each GET, so later requests
	/// see the new entry.
	/// </summary>
	private void add_bundle_2()
	{
		game_server.replies.GetObject("bundles").Add("2", JSONObject.Parse("""{"level-2": {"id": "2", "objects": []}}"""));
	}

	[Fact]
	public void load_downloads_once_then_reads_the_cache()
	{
		boot();
		add_bundle_2();

		string          url     = vars.baseurl() + "bundle/2";
		game_cache_file first   = null;
		game_cache_file second  = null;
		// missing starts non-null, so the wait below passes only once the callback has given null.
		game_cache_file missing = new game_cache_file();

		app.load(url, (game_cache_file file) => { first = file; });
		wait(() => first != null);

		app.load(url, (game_cache_file file) => { second = file; });
		wait(() => second != null);

		Assert.Contains("level-2", second.text);
		// gets holds every GET path, so exactly one "/bundle/2" shows that the second load came
		// from the cache.
		Assert.Equal(1, game_server.gets.Count(path => path == "/bundle/2"));

		app.load(vars.baseurl() + "bundle/9", (game_cache_file file) => { missing = file; });
		wait(() => missing == null);
	}

	[Fact]
	public void a_new_bundle_arrives_before_the_callback()
	{
		// The "update" reply names bundle 2, which the server has after add_bundle_2. The "broken"
		// reply names bundle 9, which it never gets.
		boot("""{"update": {"bundle": "2"}, "broken": {"bundle": "9"}}""");
		add_bundle_2();

		JSONObject row     = null;
		string     version = null;

		// The callback reads the row and the version as it runs, so their values prove bundle 2
		// was in place before it.
		app.call(new Dictionary<string, string>() { { "action", "update" } }, (string str, Hashtable extra) => { row = app.bundle.get_row("level-2"); version = vars.bundleversion(); });
		wait(() => version != null);

		Assert.Equal("2", row.GetString("id"));
		Assert.Equal("2", version);

		call("broken");

		// The failed fetch of bundle 9 leaves the version at 2.
		Assert.Equal("2", vars.bundleversion());
	}

	[Fact]
	public void load_level_builds_the_bundle_level_and_readies_it()
	{
		boot();

		app.LoadLevel("1", "story", "3", "battle", "friend", "42", "enemy", "enemy.png");
		wait(() => main.current_level);

		game_level level = main.current_level;

		Assert.Equal("scene_level", SceneManager.GetActiveScene().name);
		Assert.Equal(("1", "story", 3, "1"), (level.id, level.type, level.number, level.bundle));
		Assert.Equal(("battle", "friend", "42", "enemy", "enemy.png"), (level.battle_token, level.battle_friend_type, level.battle_friend_val, level.battle_username, level.battle_userimage));
		// The two objects exist as children at once, but the level is not ready until time passes.
		Assert.Equal(2, level.transform.childCount);
		Assert.False(level.ready);

		// Moving the clock on by half a second is what lets the level become ready.
		engine_loop.advance(0.5f);
		wait(() => level.ready);

		// With no owner values given, child 0 belongs to side 1 and child 1 to side -1.
		Assert.Equal(1 , level.owner(level.transform.GetChild(0).gameObject));
		Assert.Equal(-1, level.owner(level.transform.GetChild(1).gameObject));
		Assert.False(app.ui.loader.gameObject.activeSelf);

		app.LoadLevel("1");
		wait(() => main.current_level && main.current_level != level);

		// Loading another level destroys this one, so it tests false through Object's bool
		// conversion.
		Assert.False(level);
	}

	[Fact]
	public void load_level_by_data_takes_the_owners_and_shows_errors()
	{
		boot();

		// The hashtable's level_owner_side_a and level_owner_side_b set the owners of sides A and
		// B, here 2 and -2.
		app.LoadLevelByData("""{"id": "7", "objects": [{"name": "tank", "side": "A", "x": 0, "y": 0}, {"name": "tower", "side": "B", "x": 4, "y": 0}]}""", new Hashtable() { { "level_owner_side_a", 2 }, { "level_owner_side_b", -2 } });
		wait(() => main.current_level);

		game_level level = main.current_level;

		engine_loop.advance(0.5f);
		wait(() => level.ready);

		// A level from data gets type "admin" and number 0.
		Assert.Equal(("7", "admin", 0), (level.id, level.type, level.number));
		Assert.Equal(2 , level.owner(level.transform.GetChild(0).gameObject));
		Assert.Equal(-2, level.owner(level.transform.GetChild(1).gameObject));

		// Neither error payload starts a level, so the text is checked at once and current_level
		// stays the same object.
		app.LoadLevelByData("""{"ConnectionError": true}""");
		Assert.Equal("CONNECTION ERROR", app.ui.minierror.ErrorText.text);

		app.LoadLevelByData("""{"error": true}""");
		Assert.Equal("Ooops! Something went wrong!", app.ui.minierror.ErrorText.text);
		Assert.True(app.ui.minierror.gameObject.activeSelf);
		Assert.Same(level, main.current_level);
	}
}
