/*
 * Tests lobby features. The admin log fills only after a reply sets admin on; it can be opened, is
 * cleared on close, and can be filled with device info that is also sent in a ping. After U is
 * pressed the game canvas is inactive, with admin on and off. A rewarded video reports "finished"
 * once. LogEvent prints a Facebook event line. click accepts one press per short interval and none
 * over the UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class lobby_tests : game_test
{
	[Fact]
	public void admin_log_info_and_the_u_key()
	{
		boot("""{"admin_on": {"admin": 1}, "admin_off": {"admin": 0}}""");

		// The log is emptied first, so the first ping can show that nothing is logged without
		// admin.
		main.AdminLogText.text = "";
		call("ping");

		Assert.Equal("", main.AdminLogText.text);

		call("admin_on");
		call("ping");

		Assert.Contains("app.CallServer", main.AdminLogText.text);

		main.AdminLogOpen();
		Assert.True(main.AdminLogObject.activeSelf);

		main.AdminLogClose();
		Assert.False(main.AdminLogObject.activeSelf);
		Assert.Equal("", main.AdminLogText.text);

		main.AdminLogInfo();
		Assert.Contains("SystemInfo/deviceUniqueIdentifier", main.AdminLogText.text);
		// The info goes out as the third ping, after the two from call("ping").
		wait(() => game_server.received("ping").Length == 3);
		Assert.Contains("SystemInfo/deviceUniqueIdentifier", game_server.received("ping")[2].GetString("info"));

		Input.press(KeyCode.U);
		engine_loop.frame();
		Assert.False(app.ui.GameCanvas.activeSelf);

		call("admin_off");
		Input.press(KeyCode.U);
		engine_loop.frame();
		Assert.False(app.ui.GameCanvas.activeSelf);
	}

	[Fact]
	public void rewarded_video_reports_finished_once()
	{
		boot();

		int    calls   = 0;
		bool   success = false;
		string result  = "";

		app.ShowRewardedVideo((bool ok, string s_result) => { calls++; success = ok; result = s_result; });
		// The second call has no callback and must not reach the first one again, so calls stays
		// 1.
		app.ShowRewardedVideo();

		Assert.Equal(1, calls);
		Assert.True(success);
		Assert.Equal("finished", result);
	}

	[Fact]
	public void log_event_sends_the_item_and_the_sum_to_facebook()
	{
		boot();

		string printed = output(() => app.LogEvent("shop", "item", "sword", 5f));

		Assert.Contains("FB LogAppEvent shop 5 item=sword", printed);
	}

	[Fact]
	public void click_is_debounced_and_refused_over_ui()
	{
		boot();

		// A second's advance puts any earlier click out of the way. An immediate second click is
		// refused, and one 0.11 seconds later is accepted.
		engine_loop.advance(1f);
		Assert.True(app.click());
		Assert.False(app.click());

		engine_loop.advance(0.11f);
		Assert.True(app.click());

		engine_loop.advance(1f);
		// Over the UI the click is refused even after a full second.
		EventSystem.current.pointer_over_ui = true;
		Assert.False(app.click());
	}
}
