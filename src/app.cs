/*
 * Boots the game client, talks to the game server and loads levels, all through one persistent
 * component reached by static members. Awake caches sibling components into static fields and may
 * wipe saved preferences. Start does the platform setup, then either calls AppInit at once or
 * waits for a push token, with a 10-second fallback. AppInit posts "initUser" through call, which
 * starts the CallServer coroutine; requests are taken in turn by two counters, sent as one packed
 * JSON form field, and their answers are copied into vars and static flags by CallServerCallback
 * before the caller's callback runs. Level loading, URL placeholder filling, rewarded video ads
 * and an admin log panel use the same static instance.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DigitalRuby.Threading;
using Firebase.Messaging;
using Security;
using UnityEngine.Advertisements;
using Boomlagoon.JSON;
using System.Linq;
using System;

public class app : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The static wrappers (call, load, AppInit, LoadLevelByData, admin_log) check it
	/// and return without doing anything when it is not set yet.
	/// </summary>
	public static app instance;
	/// <summary>
	/// Filled by OnTokenReceived. AppInit adds it to the initUser post only when it is not null, so
	/// a token that arrives after AppInit has run is sent only with the next reload's initUser.
	/// </summary>
	private string firebase_push = null;
	/// <summary>
	/// Reported as text by AppVersion, which puts it in initUser's "version" field and in the
	/// --version-- placeholder.
	/// </summary>
	private int _version = 216;
	/// <summary>
	/// Set by app_blocked when a response carries "blocked": true. AppInitCallback then returns
	/// early, so the UI is never marked ready and scene_main is not loaded. No code here sets it
	/// back to false.
	/// </summary>
	private bool blocked = false;
	/// <summary>
	/// The static component references below are filled in Awake from components on this same
	/// GameObject. The two *Ref fields are set in the inspector and copied into their static twins.
	/// </summary>
	public static game_bundle bundle;
	public static game_ui ui;
	public static game_iap iap;
	public  static game_hero hero;
	public  static game_facebook facebook;
	public  static game_remote_log remote_log;
	public  static game_cache cache;
	public  game_audio_manager audioRef;
	public static game_audio_manager audioManager;
	public  game_screenshoot screenshootRef;
	public static game_screenshoot screenshot;

	public  Texture2D CursorNormal;

	public GameObject prefab_level;
	public  game_level current_level;
	public  game_camera GameCamera;

	/// <summary>
	/// Static defaults. Server responses pass their tcp_host, tcp_port, baseurl and
	/// match_join_wait_* values to vars setters, not to these fields.
	/// </summary>
	public static int tcp_port = 50001;
	public static string tcp_host = "game-host.example";
	public static string baseurl = "https://game-host.example/sons-of-warfare/service/";

	public static string UnityAdsAppleAppStore = "UNITY_ADS_IOS_GAME_ID";
	public static string UnityAdsGooglePlayStore = "UNITY_ADS_ANDROID_GAME_ID";

	public static int match_join_wait_random = 60;
	public static int match_join_wait_private = 300;
	public static int match_join_wait_private_other = 60;
	public static int match_join_wait_private_another = 270;

	/// <summary>
	/// Set from a response's "admin" number; only 1 counts as true. It gates admin_log output and
	/// the U key UI toggle in Update.
	/// </summary>
	public static bool   admin  = false;
	public static bool   testing = false;
	/// <summary>
	/// Read by OnMessageReceived to decide whether an incoming push message triggers vars.ping.
	/// </summary>
	public static bool   started = false;
	public static bool   ads = false;
	public static bool   payments = false;

	/// <summary>
	/// Replaced as a whole whenever a response carries "permissions"; empty entries are dropped.
	/// </summary>
	public static List<string> permissions = new List<string>();

	/// <summary>
	/// Stays -1 until Awake schedules it, and Update's "&gt; 0" check keeps pings off until then.
	/// Each successful response pushes it out by interval_auto_ping, so vars.ping runs only after
	/// 3600 s with no successful response. Example: last success at 100 s gives the next ping at
	/// 3700 s.
	/// </summary>
	private static float next_auto_ping  = -1f;
	private static float interval_auto_ping = 3600f;

	/// <summary>
	/// Debounce state for click(). Update also refreshes last_click while the pointer is over UI,
	/// so click() returns false for 0.10 s after the pointer leaves UI as well as after any
	/// accepted click.
	/// </summary>
	private static float last_click = 0f;
	private static float click_time = 0.10f;

	/// <summary>
	/// Ticket counters that make requests go out one at a time. Each CallServer takes
	/// server_call_next as its ticket, and CallServerResponse bumps server_call_order once per
	/// handled response. Example: three calls get tickets 0, 1 and 2; ticket 2 waits until two
	/// responses have been handled.
	/// </summary>
	private int server_call_next = 0;
	private int server_call_order = 0;

	public Text 			 AdminLogText;
	public GameObject 		 AdminLogObject;
	public AmplifyOcclusionEffect Occlusion;

	/// <summary>
	/// Stops initUser from being sent twice. app_reload_coroutine clears it so that a reload can
	/// run AppInit again.
	/// </summary>
	private static bool _AppInit = false;
	/// <summary>
	/// Only one pending ad callback exists; a second ShowRewardedVideo replaces the first one's
	/// callback.
	/// </summary>
	private static System.Action<bool,string> ads_callback = null;

	void Awake()
	{
		instance = this;

		// admin_log prints only when admin is already true, so this early trace shows only once a
		// response has set that flag.
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.awake / 1");

		cache         = GetComponent<game_cache        >();
		ui            = GetComponent<game_ui           >();
		iap           = GetComponent<game_iap          >();
		bundle        = GetComponent<game_bundle       >();
		hero          = GetComponent<game_hero         >();
		facebook      = GetComponent<game_facebook     >();
		remote_log    = GetComponent<game_remote_log   >();
		screenshot    = screenshootRef;
		audioManager  = audioRef;

		// Keeps this object, and so every cached component, alive through the single-mode loads of
		// scene_main and scene_level.
		DontDestroyOnLoad(transform.gameObject);

		AudioListener.volume = 0f;
		// -1 tells the platform to use its default frame rate.
		Application.targetFrameRate = -1;
		// The screen stays on while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Resources.UnloadUnusedAssets();

		Time.timeScale = 1f;

		// The first automatic ping is scheduled one full interval after startup.
		next_auto_ping = Time.realtimeSinceStartup + interval_auto_ping;

		// On first run GetInt returns 0, so the check below fails and the wipe runs. Whenever the
		// stored number differs from this constant, the cache and all PlayerPrefs are cleared and
		// the new number is stored, so changing the constant wipes every install once on its next
		// launch.
		int lastResetNo = 218;

		if (PlayerPrefs.GetInt("resetNo") != lastResetNo)
		{
			cache.clear();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("resetNo", lastResetNo);
			PlayerPrefs.Save();
		}

		PlayerPrefsSecure.Init();

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.awake / 2");
	}

	void Start()
	{
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.start / 1");

		// Sets up what is visible at startup: the admin panel and screenshot object are hidden,
		// and the game canvas, lobby and player camera are shown.
		AdminLogObject  .SetActive(false);
		ui.GameCanvas   .SetActive(true);
		ui.LobbyContainer.SetActive(true);
		GameCamera.CameraPlayer.gameObject.SetActive(true);
		screenshot      .gameObject.SetActive(false);

		ui.loader.Show();
		ui.loader.trace("Start");

		audioManager.StartApp();
		AdjustQuality();

		// AppPlatform returns "android", so the android case runs. Neither mobile case calls
		// AppInit directly: OnTokenReceived calls it when a push token arrives, and
		// AppInitFallback covers a token that never comes. Any other platform string calls AppInit
		// at once.
		switch(app.AppPlatform())
		{
			case "ios":
			     FirebaseMessaging.TokenReceived  += OnTokenReceived;
			     FirebaseMessaging.MessageReceived += OnMessageReceived;
				 ads = true;
			     Advertisement.Initialize(UnityAdsAppleAppStore);
			     payments = true;
	 			 facebook.support_login = true;
	 			 facebook.AwakeFacebook();
			break;

			case "android":
			     FirebaseMessaging.TokenReceived  += OnTokenReceived;
			     FirebaseMessaging.MessageReceived += OnMessageReceived;
				 ads = true;
			     Advertisement.Initialize(UnityAdsGooglePlayStore);
			     payments = true;
	 			 facebook.support_login = true;
	 			 facebook.AwakeFacebook();
			break;

			default:
				AppInit();
			break;
		}

		// Started on every platform. If AppInit has already run, the _AppInit guard turns the
		// fallback into a no-op.
		StartCoroutine(AppInitFallback());

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.start / 2");
	}

	void Update()
	{
		// Keeps the click debounce stamp fresh while the pointer is over UI, so a release just
		// after leaving a UI element is not taken as a world click.
		if(IsPointerOverUIObject())
		{
			last_click = Time.realtimeSinceStartup;
		}

		if(Time.realtimeSinceStartup > next_auto_ping && next_auto_ping > 0)
		{
			// The next time is rescheduled before pinging, so the ping fires once per interval.
			next_auto_ping = Time.realtimeSinceStartup + interval_auto_ping;

			vars.ping();
		}

		if(admin && Input.GetKeyUp(KeyCode.U))
		{
			ui.ui_toggle();
		}
	}

	private static bool IsPointerOverUIObject()
	{
		// The EventSystem's own test runs first; if it misses, the code casts a ray at
		// Input.mousePosition through every registered raycaster, and a hit from any of them
		// counts.
		if(EventSystem.current.IsPointerOverGameObject())
		{
			return true;
		}

		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position         = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);

		return results.Count > 0;
	}

	/// <summary>
	/// Accepts at most one click per 0.10 s and none over UI, stamping last_click when it accepts.
	/// Example: a click at 5.00 is accepted, one at 5.05 is refused (5.05 &lt; 5.10), and one at
	/// 5.12 is accepted.
	/// </summary>
	public static bool click()
	{
		if(Time.realtimeSinceStartup < last_click + click_time)
		{
			return false;
		}

		if(IsPointerOverUIObject())
		{
			return false;
		}

		last_click = Time.realtimeSinceStartup;

		return true;
	}

	private void AdjustQuality()
	{
		// Either condition alone turns the occlusion effect off; nothing in this class turns it
		// back on.
		if(!SystemInfo.supportsInstancing)
		{
			Occlusion.enabled = false;
		}

		if(SystemInfo.graphicsMemorySize < 512)
		{
			Occlusion.enabled = false;
		}
	}

	public static string AppVersion()
	{
		// Reads through instance, so it needs Awake to have run.
		return instance._version.ToString();
	}

	public static string AppPlatform()
	{
		return "android";
	}

	private string AppDeviceId()
	{
		// Sent with every request as "device_id".
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// Callback for the initUser request. It runs after CallServerCallback has applied the
	/// response, so blocked already reflects this response's "blocked" flag. On success it sets up
	/// purchasing only when payments was enabled in Start, refreshes and readies the UI, then
	/// replaces the current scene with scene_main.
	/// </summary>
	private void AppInitCallback(string str, Hashtable extra)
	{
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInitCallback / 1");

		ui.loader.trace("AppInitCallback");

		if(blocked)
		{
			return;
		}

		// A failed initUser shows the error and stops here; closing it runs init again.
		JSONObject json = JSONObject.Parse(str);

		if(json.ContainsKey("error") && json.GetBoolean("error"))
		{
			ui.loader.trace("AppInit Failed");
			ui.minierror.Show("CONNECTION ERROR", () => app_reload());
			return;
		}

		if(payments)
		{
			iap.InitializePurchasing();
		}

		ui.update_all();

		ui.ready();

		ui.loader.trace("ready");

		SceneManager.LoadScene("scene_main", LoadSceneMode.Single);

		ui.loader.trace("scene_main");

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInitCallback / 2");
	}

	private IEnumerator AppInitFallback()
	{
		// WaitForSeconds counts scaled time; Awake set timeScale to 1.
		yield return new WaitForSeconds(10f);

		if(_AppInit)
		{
			yield break;
		}

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInitFallback / 1");

		app.AppInit();
	}

	/// <summary>
	/// Sends initUser once per _AppInit cycle. Later calls return at the guard until
	/// app_reload_coroutine clears it.
	/// </summary>
	public static void AppInit()
	{
		if(_AppInit)
		{
			return;
		}

		_AppInit = true;

		if(!instance)
		{
			return;
		}

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 1");

		ui.loader.trace("AppInit");

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 2");

		// With no apptoken stored, vars are cleared first, so the request starts from empty
		// values.
		if(string.IsNullOrEmpty(vars.apptoken()))
		{
			vars.clear();
		}

		ui.message.SetMessage(false);

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 3");

		Dictionary<string,string> post = new Dictionary<string, string>();
		post.Add("action" , "initUser"             );

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 4");

		post.Add("version", app.AppVersion()       );

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 5");

		post.Add("platform", app.AppPlatform()     );

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 6");

		// The hero's base model is sent when either the stored basemodel or the apptoken is empty.
		if(string.IsNullOrEmpty(vars.basemodel()) || string.IsNullOrEmpty(vars.apptoken()))
		{
			post.Add("basemodel", app.hero.GetBaseModel());
		}

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 7");

		if(instance.firebase_push != null) { post.Add("firebase_push", instance.firebase_push); }

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 8");

		// CallServer adds apptoken, bundle, device_id and queue before sending, and calls
		// AppInitCallback with the unpacked response.
		app.call(post, instance.AppInitCallback, null);

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.AppInit / 9");
	}

	/// <summary>
	/// Sends a request whose response is applied by CallServerCallback but goes to no caller
	/// callback.
	/// </summary>
	public static void call(Dictionary<string,string> post)
	{
		if(!instance)
		{
			return;
		}

		instance.StartCoroutine(instance.CallServer(post));
	}

	public static void call(Dictionary<string,string> post, System.Action<string,Hashtable> callback, Hashtable extra = null)
	{
		if(!instance)
		{
			return;
		}

		instance.StartCoroutine(instance.CallServer(post, callback, null, extra));
	}

	/// <summary>
	/// Lets the caller supply a form with its own fields; CallServer adds the "data" field to it.
	/// </summary>
	public static void call(Dictionary<string,string> post, System.Action<string,Hashtable> callback, WWWForm form, Hashtable extra = null)
	{
		if(!instance)
		{
			return;
		}

		instance.StartCoroutine(instance.CallServer(post, callback, form, extra));
	}

	/// <summary>
	/// Holds the arguments for CallServerThread, which copies them into its own table and clears
	/// this field.
	/// </summary>
	private Hashtable CallServerThreadData = null;

	private object CallServerThread()
	{
		Hashtable data = new Hashtable()
		{
			{"post"    , CallServerThreadData["post"    ]},
			{"callback", CallServerThreadData["callback"]},
			{"form"    , CallServerThreadData["form"    ]},
			{"extra"   , CallServerThreadData["extra"   ]},
			{"www"     , CallServerThreadData["www"     ]},
			{"queue"   , CallServerThreadData["queue"   ]}
		};

		CallServerThreadData = null;

		UnityWebRequest www = (UnityWebRequest) data["www"];

		www.SendWebRequest();

		return data;
	}

	/// <summary>
	/// Hands the copied table back to CallServerResponse, then disposes the request.
	/// </summary>
	private void CallServerThreadComplete(object result)
	{
		Hashtable data = (Hashtable) result;

		CallServerResponse(
			(Dictionary<string,string>) data["post"    ],
			(System.Action<string,Hashtable>) data["callback"],
			(WWWForm) data["form"    ],
		   (Hashtable) data["extra"   ],
		      (UnityWebRequest) data["www"     ],
			      (string) data["queue"   ]
	     );

		((UnityWebRequest) data["www"]).Dispose();
	}

	private IEnumerator CallServer(Dictionary<string,string> post, System.Action<string,Hashtable> callback = null, WWWForm form = null, Hashtable extra = null)
	{
		// Everything below runs at least one frame after call returns.
		yield return 0;

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 1");

		int order = server_call_next;

		server_call_next++;

		float start = Time.realtimeSinceStartup;

		// Waits until every earlier ticket has been handled. After each 10 s of waiting, the
		// ticket is lowered by one, so a stalled counter lets it move up one place. Example:
		// ticket 3 with the counter stuck at 1 becomes 2 after 10 s and 1 after 20 s, and then the
		// loop ends.
		while(order > server_call_order)
		{
			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 2");

			if(Time.realtimeSinceStartup - start > 10f)
			{
				start = Time.realtimeSinceStartup;

				order--;
			}

			if(order < 0)
			{
				break;
			}

			yield return 0;
		}

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 2.1");

		// Dictionary.Add throws on a duplicate key. Callers must not put apptoken, bundle,
		// device_id or queue in post themselves, and must not reuse one post dictionary for two
		// calls.
		post.Add("apptoken", vars.apptoken());

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 2.2");

		post.Add("bundle", vars.bundleversion());

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 2.3");

		post.Add("device_id", instance.AppDeviceId());

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 2.4");

		// Whatever vars.queue_pull returns goes out with this request. CallServerResponse hands it
		// back to vars.queue_restore if the request fails.
		string queue = vars.queue_pull();

		if(!string.IsNullOrEmpty(queue))
		{
			post.Add("queue", queue);
		}

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 3");

		JSONObject request = new JSONObject();

		// Each value goes through helper.json_escape. The whole JSON text is then packed by
		// helper.packdata into the single form field "data"; the response is reversed with
		// helper.unpackdata.
		foreach(KeyValuePair<string, string> entry in post)
		{
			request.Add(entry.Key, helper.json_escape(entry.Value));
		}

		if(form == null)
		{
			form = new WWWForm();
		}
		form.AddField("data" , helper.packdata(request.ToString()));

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 4");

		ui.loader.trace("CallServer");

		// Selects the request path; with 0, the else branch below sends from this coroutine.
		int method = 0;

		if(extra == null)
		{
			extra = new Hashtable();
		}

		// The action name ("na" when there is none) and the start time travel in extra so that
		// CallServerResponse can log the duration. The caller's callback receives these keys too.
		extra["CallServerAction"] = post.ContainsKey("action") ? post["action"] : "na";
		extra["CallServerStart"] = Time.realtimeSinceStartup;

		remote_log.add("CallServer.Start", post);

		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 5");

		if(method == 1)
		{
			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 6");

			CallServerThreadData = new Hashtable();

			CallServerThreadData["post"    ] = post;
			CallServerThreadData["callback"] = callback;
			CallServerThreadData["form"    ] = form;
			CallServerThreadData["extra"   ] = extra;
			CallServerThreadData["www"     ] = UnityWebRequest.Post(vars.baseurl(), form);
			CallServerThreadData["queue"   ] = queue;

			EZThread.ExecuteInBackground(CallServerThread, CallServerThreadComplete);
		}
		else
		{
			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 7");

			// Posts to vars.baseurl(), so a "baseurl" value from an earlier response redirects
			// every later request.
			UnityWebRequest www = UnityWebRequest.Post(vars.baseurl(), form);

			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 8");

			www.SendWebRequest();

			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServer / 9");

			while(!www.isDone)
			{
				yield return null;
			}

			CallServerResponse(post, callback, form, extra, www, queue);

			// Disposed after CallServerResponse, which reads downloadHandler.text before it
			// returns and passes the text on as a string.
			www.Dispose();
		}
	}

	private void CallServerResponse(Dictionary<string,string> post, System.Action<string,Hashtable> callback, WWWForm form, Hashtable extra, UnityWebRequest www, string queue)
	{
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServerResponse / 1");

		// On a network or HTTP error, the code logs the elapsed time, gives the queue back, and
		// builds a reply of the form {"error":true,"ConnectionError":true,"message":...}. Callers
		// therefore parse failures the same way as server answers.
		if(www.isNetworkError || www.isHttpError)
		{
			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServerResponse / 2");

			remote_log.add("CallServer.End", new Dictionary<string,string>()
			{
				{"action"  , (string) extra["CallServerAction"]},
				{"_time"   , (Time.realtimeSinceStartup - (float) extra["CallServerStart"]).ToString("0.00")},
				{"_error"  , www.error}
			});

			Debug.Log(www.error);

			if(!string.IsNullOrEmpty(queue))
			{
				vars.queue_restore(queue);
			}

			ui.loader.trace("CallServer Error");

			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServerResponse / 3");

			if(callback != null)
			{
				JSONObject data  = new JSONObject();

				data.Add("error"           , true );
				data.Add("ConnectionError" , true );
				data.Add("message"         , www.error);

				callback(data.ToString(), extra);
			}

			// Releases the next waiting CallServer. This must happen on both branches, or later
			// requests would stall for 10 s per place in line.
			server_call_order++;
		}
		else
		{
			admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.CallServerResponse / 4");

			remote_log.add("CallServer.End", new Dictionary<string,string>()
			{
				{"action"  , (string) extra["CallServerAction"]},
				{"_time"   , (Time.realtimeSinceStartup - (float) extra["CallServerStart"]).ToString("0.00")},
				{"_text"   , www.downloadHandler.text}
			});

			// A successful response counts as contact, so the automatic ping is postponed by a
			// full interval.
			next_auto_ping = Time.realtimeSinceStartup + interval_auto_ping;

			ui.loader.trace("CallServer Sucsess");

			// StartCoroutine runs CallServerCallback up to its first yield before returning.
			// Unless a bundle update is pending, the response has been applied and the callback
			// called before the counter below advances.
			StartCoroutine(CallServerCallback(helper.unpackdata(www.downloadHandler.text), queue, callback, extra));

			server_call_order++;
		}
	}

	/// <summary>
	/// Copies each field present in the response into vars or static state; an absent field leaves
	/// the current value as it is. It may then wait for a bundle download, and finally passes the
	/// unpacked text and extra to the caller's callback.
	/// </summary>
	private IEnumerator CallServerCallback(string str, string queue, System.Action<string,Hashtable> callback, Hashtable extra)
	{
		JSONObject json = JSONObject.Parse(str);

		bool apptoken_changed = false;

		// A token different from the stored one is saved, and the change is passed to app_reload
		// so the reload clears vars.
		if(json.ContainsKey("apptoken") && json.GetString("apptoken") != vars.apptoken())
		{
			apptoken_changed = true;
			vars.apptoken(json.GetString("apptoken"));
		}

		if(json.ContainsKey("username"))
		{
			vars.username(json.GetString("username"));
		}

		if(json.ContainsKey("userimage"))
		{
			vars.userimage(json.GetString("userimage"));
		}

		if(json.ContainsKey("admin"))
		{
			// The number is cast to int before the test: 1 gives true, while 0 or 2 give false.
			admin = (int) json.GetNumber("admin") == 1;
		}

		if(json.ContainsKey("permissions"))
		{
			permissions = new List<string>();

			JSONArray p = json.GetArray("permissions");

			for(int i = 0; i < p.Length; i++)
			{
				string e = p[i].Str;

				if(!string.IsNullOrEmpty(e))
				{
					permissions.Add(e);
				}
			}
		}

		if(json.ContainsKey("servertime"            )) { vars.servertime((int) json.GetNumber("servertime")); }

		if(json.ContainsKey("baseurl"               )) { vars.baseurl  ((    json.GetString("baseurl"   ))); }

		if(json.ContainsKey("tcp_host"              )) { vars.tcp_host ((    json.GetString("tcp_host"  ))); }
		if(json.ContainsKey("tcp_port"              )) { vars.tcp_port ((int)json.GetNumber("tcp_port"  )); }

		if(json.ContainsKey("match_join_wait_random")) { vars.match_join_wait_random((int) json.GetNumber("match_join_wait_random"        )); }
		if(json.ContainsKey("match_join_wait_private")) { vars.match_join_wait_private((int) json.GetNumber("match_join_wait_private"        )); }

		if(json.ContainsKey("match_join_wait_private_other"  )) { vars.match_join_wait_private_other  ((int) json.GetNumber("match_join_wait_private_other"  )); }
		if(json.ContainsKey("match_join_wait_private_another")) { vars.match_join_wait_private_another((int) json.GetNumber("match_join_wait_private_another")); }


		if(json.ContainsKey("userdays"              )) { vars.days        ((int)json.GetNumber("userdays"       )); }
		if(json.ContainsKey("next_daily"            )) { vars.next_daily  (    json.GetString("next_daily"      )); }
		if(json.ContainsKey("userspins"             )) { vars.spins        ((int)json.GetNumber("userspins"       )); }
		if(json.ContainsKey("usercash"              )) { vars.cash         ((int)json.GetNumber("usercash"        )); }
		if(json.ContainsKey("usergold"              )) { vars.gold         ((int)json.GetNumber("usergold"        )); }
		if(json.ContainsKey("userstars"             )) { vars.stars        ((int)json.GetNumber("userstars"       )); }
		if(json.ContainsKey("userbattle_wins"       )) { vars.battle_wins  ((int)json.GetNumber("userbattle_wins" )); }
		if(json.ContainsKey("userbattle_loses"      )) { vars.battle_loses ((int)json.GetNumber("userbattle_loses")); }
		if(json.ContainsKey("usercampaign_level"    )) { vars.campaign_level((int)json.GetNumber("usercampaign_level")); }

		if(json.ContainsKey("userboosters"          ))
		{
			// Each key/number pair of "userboosters" is stored through vars.booster; the int cast
			// truncates, so 3.7 becomes 3.
			foreach(KeyValuePair<string, JSONValue> _val in json.GetObject("userboosters"))
			{
				vars.booster(_val.Key, (int) (_val.Value.Number));
			}
		}

		if(json.ContainsKey("userhero"              ))
		{
			hero.update_client(json.GetObject("userhero"));
		}

		if(json.ContainsKey("usermessage"))
		{
			vars.message(helper.json_string(json, "usermessage"), true);
		}

		// When bundle.need_update accepts the version, update_url starts the update and this
		// coroutine waits frame by frame until bundle.progress is false. That delays the flags
		// below and the caller's callback.
		if(json.ContainsKey("bundle"))
		{
			string bundle_version = json.GetString("bundle");

			if(bundle.need_update(bundle_version))
			{
				bundle.update_url(bundle_version);

				while(bundle.progress)
				{
					yield return 0;
				}
			}
		}

		// Runs in this order: sync, reset, reload, blocked, request_info, and only then the
		// caller's callback. app_reset itself calls app_reload.
		if(json.ContainsKey("app_sync"              )) { app_sync();                    }
		if(json.ContainsKey("app_reset"             )) { app_reset();                   }
		if(json.ContainsKey("app_reload"            )) { app_reload(apptoken_changed);  }

		// These two act only when their value is true, not merely when the key is present.
		if(json.ContainsKey("blocked"               )) { if(json.GetBoolean("blocked"            )) { app_blocked();         } }
		if(json.ContainsKey("request_info"          )) { if(json.GetBoolean("request_info"       )) { send_info();           } }

		if(callback != null)
		{
			// The callback gets the unpacked text, not the parsed object, so each caller parses it
			// again.
			callback(str, extra);
		}
	}

	/// <summary>
	/// Forwards to the cache component; does nothing before Awake.
	/// </summary>
	public static void load(string url, System.Action<game_cache_file> callback)
	{
		if(!instance)
		{
			return;
		}

		cache.load(url, callback);
	}

	private void app_sync()
	{
		Debug.Log("app_sync");

		hero.update_server();
	}

	/// <summary>
	/// Clears vars and the cache, then reloads with apptoken_changed false, since the vars are
	/// already cleared.
	/// </summary>
	private void app_reset()
	{
		Debug.Log("app_reset");

		vars.clear();
		cache.clear();

		app_reload();
	}

	/// <summary>
	/// Public and parameterised, so the connection error dialog in AppInitCallback can call it with
	/// the default value.
	/// </summary>
	public void app_reload(bool apptoken_changed = false)
	{
		Debug.Log("app_reload");

		StartCoroutine(app_reload_coroutine(apptoken_changed));
	}

	/// <summary>
	/// Shows the loader and waits one frame. It clears vars only when the token changed, then
	/// clears _AppInit so AppInit sends a new initUser.
	/// </summary>
	private IEnumerator app_reload_coroutine(bool apptoken_changed = false)
	{
		ui.loader.Show();

		yield return 0;

		if(apptoken_changed)
		{
			vars.clear();
		}

		_AppInit = false;

		AppInit();
	}

	private void app_blocked()
	{
		Debug.Log("app_blocked");

		blocked = true;
	}

	/// <summary>
	/// Stores the token, then tries AppInit. If AppInit has already run, whether through the
	/// fallback or an earlier token, the guard makes this call do nothing.
	/// </summary>
	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.OnTokenReceived / 1");

		firebase_push = token.Token;

		AppInit();
	}

	/// <summary>
	/// A push message triggers vars.ping only once started is true.
	/// </summary>
	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		admin_log(Time.realtimeSinceStartup.ToString("0.00") + " / app.OnMessageReceived / 1");

		if(started)
		vars.ping();
	}

	/// <summary>
	/// Its string and Hashtable parameters match the callback shape of call, so a server response,
	/// including the built connection-error reply, can be passed in. It builds a level in the
	/// current scene without loading a scene or unloading current_level.
	/// </summary>
	IEnumerator LoadLevelByDataAsync(string level_json_string, Hashtable extra)
	{
		ui.loader.trace("Ready");

		JSONObject level_json = JSONObject.Parse(level_json_string);

		// ConnectionError is checked before error because the built failure reply sets both, and
		// this order picks the connection message.
		if(level_json.ContainsKey("ConnectionError") && level_json.GetBoolean("ConnectionError"))
		{
			ui.loader.trace("Load Level Failed");
			ui.loader.HideFast();
			ui.minierror.Show("CONNECTION ERROR", null);
			yield break;
		}

		if(level_json.ContainsKey("error") && level_json.GetBoolean("error"))
		{
			ui.loader.trace("Load Level Failed");
			ui.loader.HideFast();
			ui.minierror.Show("Ooops! Something went wrong!", null);
			yield break;
		}

		GameObject level_object = Instantiate(instance.prefab_level, Vector3.zero, Quaternion.identity) as GameObject;

		ui.loader.trace("Instantiate Level");

		game_level level        = level_object.GetComponent<game_level>();
		level.cam               = instance.GameCamera;

		ui.loader.trace("...");
		// Meta comes from the JSON "id", with type "admin" and number 0.
		level.set_meta(helper.json_string(level_json, "id"), "admin", 0, vars.bundleversion());
		// The level becomes current_level only after its JSON load coroutine has finished.
		yield return StartCoroutine(level.load_level_from_json(level_json));
		ui.loader.trace("Create Level");

		instance.current_level  = level;

		ui.loader.trace("Load Level Complete");

		ui.loader.trace("done");

		// Owner sides default to 1 and -1. Overrides in extra must be boxed ints, because the
		// (int) cast on any other boxed type throws.
		int owner_side_A = 1;
		int owner_side_B = -1;

		if(extra != null)
		{
			if(extra.ContainsKey("level_owner_side_a")) { owner_side_A = (int) extra["level_owner_side_a"]; }
			if(extra.ContainsKey("level_owner_side_b")) { owner_side_B = (int) extra["level_owner_side_b"]; }
		}

		level.LevelReady(0.5f, owner_side_A, owner_side_B);
	}

	public static void LoadLevelByData(string level_data, Hashtable extra = null)
	{
		if(!instance)
		{
			return;
		}

		instance.StartCoroutine(instance.LoadLevelByDataAsync(level_data, extra));
	}

	/// <summary>
	/// Unloads the current level, loads scene_level, and then builds the level from the bundle row
	/// named by extra["level_id"]. It reads every key that LoadLevel puts in extra; a missing key
	/// would make ToString throw.
	/// </summary>
	IEnumerator LoadLevelAsync(Hashtable extra)
	{
		ui.loader.Show();

		ui.loader.trace();

		if(current_level)
		{
			current_level.unload_level();
			current_level = null;
		}

		// LoadSceneAsync without a mode loads scene_level in single mode, replacing the open
		// scene; this object survives because of DontDestroyOnLoad.
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("scene_level");

		while (!asyncLoad.isDone)
		{
			yield return null;
		}

		ui.loader.trace("Loading bundle " + extra["level_id"].ToString());

		// Example: level_id "12" reads the bundle row "level-12".
		JSONObject level_file = app.bundle.get_row("level-" + extra["level_id"].ToString());

		ui.loader.trace("Extract bundle");

		ui.loader.trace("Ready");

		GameObject level_object = Instantiate(instance.prefab_level, Vector3.zero, Quaternion.identity) as GameObject;

		ui.loader.trace("Instantiate Level");

		game_level level      = level_object.GetComponent<game_level>();
		level.cam             = instance.GameCamera;

		ui.loader.trace("...");

		int level_number = 0;
		// A value that does not parse leaves level_number at 0; "abc" gives 0.
		int.TryParse(extra["level_number"].ToString(), out level_number);

		level.set_meta(extra["level_id"].ToString(), extra["level_type"].ToString(), level_number, vars.bundleversion());

		yield return StartCoroutine(level.load_level_from_json(level_file));

		ui.loader.trace("Create Level");

		instance.current_level  = level;

		ui.loader.trace("Load Level Complete");

		ui.loader.trace("done");

		level.SetMultiplayer(extra["battle_token"].ToString(), extra["battle_friend_type"].ToString(), extra["battle_friend_val"].ToString());

		level.SetBattleAI(extra["battle_username"].ToString(), extra["battle_userimage"].ToString());

		// Unlike LoadLevelByDataAsync, the owner sides here are always 1 and -1.
		level.LevelReady(0.5f, 1, -1);
	}

	/// <summary>
	/// Shows the loader at once, packs the arguments as strings into extra, and starts
	/// LoadLevelAsync on instance, which has no null check here and so must already be set.
	/// </summary>
	public static void LoadLevel
	(
		string level_id,
		string level_type = "story",
		string level_number = "0",
		string battle_token = "",
		string battle_friend_type = "",
		string battle_friend_val = "",
		string battle_username = "",
		string battle_userimage = ""
	)
	{
		ui.loader.Show();

		Hashtable extra                     = new Hashtable();
		extra["level_id"         ]          = level_id;
		extra["level_type"       ]          = level_type;
		extra["level_number"     ]          = level_number;
		extra["battle_token"     ]          = battle_token;
		extra["battle_friend_type"]         = battle_friend_type;
		extra["battle_friend_val"]          = battle_friend_val;
		extra["battle_username"]            = battle_username;
		extra["battle_userimage"]           = battle_userimage;

		instance.StartCoroutine(instance.LoadLevelAsync(extra));
	}

	public static void AppOpenURL(string url)
	{

		// Placeholders are filled with URL encoding turned on before the URL is opened.
		url = replace_params(url, true);

		Application.OpenURL(url);
	}

	/// <summary>
	/// Replaces each exact, case-sensitive --name-- token, every occurrence of it, with the current
	/// value run through helper.urlencode. Example: "a?v=--version--&amp;p=--platform--" becomes
	/// "a?v=216&amp;p=android". The numeric getters are called with -1 as they stand.
	/// </summary>
	public static string replace_params(string str, bool urlencode)
	{
		str = str.Replace("--username--", helper.urlencode(vars.username(), urlencode));
		str = str.Replace("--userimage--", helper.urlencode(vars.userimage(), urlencode));
		str = str.Replace("--usertoken--", helper.urlencode(vars.usertoken(), urlencode));
		str = str.Replace("--platform--" , helper.urlencode(app.AppPlatform(), urlencode));
		str = str.Replace("--version--" , helper.urlencode (app.AppVersion (), urlencode));
		str = str.Replace("--level--"   , helper.urlencode (vars.campaign_level(-1).ToString(), urlencode));
		str = str.Replace("--wins--"    , helper.urlencode (vars.battle_wins (-1).ToString(), urlencode));
		str = str.Replace("--loses--"   , helper.urlencode (vars.battle_loses(-1).ToString(), urlencode));
		str = str.Replace("--days--"    , helper.urlencode (vars.days        (-1).ToString(), urlencode));
		str = str.Replace("--cash--"    , helper.urlencode (vars.cash        (-1).ToString(), urlencode));
		str = str.Replace("--gold--"    , helper.urlencode (vars.gold        (-1).ToString(), urlencode));
		str = str.Replace("--stars--"   , helper.urlencode (vars.stars       (-1).ToString(), urlencode));
		str = str.Replace("--spins--"   , helper.urlencode (vars.spins       (-1).ToString(), urlencode));

		return str;
	}

	public static void ShowRewardedVideo(System.Action<bool,string> callback = null)
	{
		ads_callback = callback;

		var options = new ShowOptions();
		options.resultCallback = ShowRewardedVideoCallback;

		// Shows the "rewardedVideo" placement; the result arrives in ShowRewardedVideoCallback.
		Advertisement.Show("rewardedVideo", options);
	}

	private static void ShowRewardedVideoCallback(ShowResult result)
	{
		// Only Finished counts as success. Skipped and Failed both report false, with "skipped" or
		// "failed" as the text.
		bool   success = result == ShowResult.Finished;
		string s_result  = "";

		if(result == ShowResult.Finished) { s_result = "finished"; }
		if(result == ShowResult.Skipped ) { s_result = "skipped" ; }
		if(result == ShowResult.Failed  ) { s_result = "failed"  ; }

		if(ads_callback != null)
		{
			ads_callback(success, s_result);
		}

		// Cleared after one use, so each result reaches at most one callback.
		ads_callback = null;
	}

	public static void LogEvent(string category, string item_name, string item_value, float sum_value)
	{
		// Forwards to the facebook component unchanged.
		facebook.LogEvent(category, item_name, item_value, sum_value);
	}

	/// <summary>
	/// Runs when a response carries request_info true. It sends a "ping" with the device report and
	/// no callback, so only the common response handling applies to the answer.
	/// </summary>
	private void send_info()
	{
		Debug.Log("send_info");

		Dictionary<string,string> post = new Dictionary<string, string>();

		post.Add("action", "ping");
		post.Add("info",         AdminAllInfo() );

		call(post);
	}


	private string AdminAllInfo()
	{
		// string.Concat("", value) turns any property value into text; a null value becomes an
		// empty string.
		game_data d = new game_data();
				d  .add("Screen/autorotateToLandscapeLeft"                         , string.Concat("", Screen.autorotateToLandscapeLeft));
				d  .add("Screen/autorotateToLandscapeRight"                        , string.Concat("", Screen.autorotateToLandscapeRight));
				d  .add("Screen/autorotateToPortrait"                              , string.Concat("", Screen.autorotateToPortrait));
				d  .add("Screen/autorotateToPortraitUpsideDown"                    , string.Concat("", Screen.autorotateToPortraitUpsideDown));
				d  .add("Screen/currentResolution"                                 , string.Concat("", Screen.currentResolution));
				d  .add("Screen/dpi"                                               , string.Concat("", Screen.dpi));
				d  .add("Screen/fullScreen"                                        , string.Concat("", Screen.fullScreen));
				d  .add("Screen/fullScreenMode"                                    , string.Concat("", Screen.fullScreenMode));
				d  .add("Screen/width"                                             , string.Concat("", Screen.width));
				d  .add("Screen/height"                                            , string.Concat("", Screen.height));
				d  .add("Screen/orientation"                                       , string.Concat("", Screen.orientation));
				d  .add("Screen/safeArea"                                          , string.Concat("", Screen.safeArea));
				d  .add("Screen/sleepTimeout"                                      , string.Concat("", Screen.sleepTimeout));
				d  .add("Application/absoluteURL"                                  , string.Concat("", Application.absoluteURL));
				d  .add("Application/backgroundLoadingPriority"                    , string.Concat("", Application.backgroundLoadingPriority));
				d  .add("Application/buildGUID"                                    , string.Concat("", Application.buildGUID));
				d  .add("Application/cloudProjectId"                               , string.Concat("", Application.cloudProjectId));
				d  .add("Application/companyName"                                  , string.Concat("", Application.companyName));
				d  .add("Application/consoleLogPath"                               , string.Concat("", Application.consoleLogPath));
				d  .add("Application/dataPath"                                     , string.Concat("", Application.dataPath));
				d  .add("Application/genuine"                                      , string.Concat("", Application.genuine));
				d  .add("Application/genuineCheckAvailable"                        , string.Concat("", Application.genuineCheckAvailable));
				d  .add("Application/identifier"                                   , string.Concat("", Application.identifier));
				d  .add("Application/installerName"                                , string.Concat("", Application.installerName));
				d  .add("Application/installMode"                                  , string.Concat("", Application.installMode));
				d  .add("Application/internetReachability"                         , string.Concat("", Application.internetReachability));
				d  .add("Application/isBatchMode"                                  , string.Concat("", Application.isBatchMode));
				d  .add("Application/isConsolePlatform"                            , string.Concat("", Application.isConsolePlatform));
				d  .add("Application/isEditor"                                     , string.Concat("", Application.isEditor));
				d  .add("Application/isFocused"                                    , string.Concat("", Application.isFocused));
				d  .add("Application/isMobilePlatform"                             , string.Concat("", Application.isMobilePlatform));
				d  .add("Application/isPlaying"                                    , string.Concat("", Application.isPlaying));
				d  .add("Application/persistentDataPath"                           , string.Concat("", Application.persistentDataPath));
				d  .add("Application/platform"                                     , string.Concat("", Application.platform));
				d  .add("Application/productName"                                  , string.Concat("", Application.productName));
				d  .add("Application/runInBackground"                              , string.Concat("", Application.runInBackground));
				d  .add("Application/sandboxType"                                  , string.Concat("", Application.sandboxType));
				d  .add("Application/streamingAssetsPath"                          , string.Concat("", Application.streamingAssetsPath));
				d  .add("Application/systemLanguage"                               , string.Concat("", Application.systemLanguage));
				d  .add("Application/targetFrameRate"                              , string.Concat("", Application.targetFrameRate));
				d  .add("Application/temporaryCachePath"                           , string.Concat("", Application.temporaryCachePath));
				d  .add("Application/unityVersion"                                 , string.Concat("", Application.unityVersion));
				d  .add("Application/version"                                      , string.Concat("", Application.version));
				d  .add("SystemInfo/batteryLevel"                                  , string.Concat("", SystemInfo.batteryLevel));
				d  .add("SystemInfo/batteryStatus"                                 , string.Concat("", SystemInfo.batteryStatus));
				d  .add("SystemInfo/copyTextureSupport"                            , string.Concat("", SystemInfo.copyTextureSupport));
				d  .add("SystemInfo/deviceModel"                                   , string.Concat("", SystemInfo.deviceModel));
				d  .add("SystemInfo/deviceName"                                    , string.Concat("", SystemInfo.deviceName));
				d  .add("SystemInfo/deviceType"                                    , string.Concat("", SystemInfo.deviceType));
				d  .add("SystemInfo/deviceUniqueIdentifier"                        , string.Concat("", SystemInfo.deviceUniqueIdentifier));
				d  .add("SystemInfo/graphicsDeviceID"                              , string.Concat("", SystemInfo.graphicsDeviceID));
				d  .add("SystemInfo/graphicsDeviceName"                            , string.Concat("", SystemInfo.graphicsDeviceName));
				d  .add("SystemInfo/graphicsDeviceType"                            , string.Concat("", SystemInfo.graphicsDeviceType));
				d  .add("SystemInfo/graphicsDeviceVendor"                          , string.Concat("", SystemInfo.graphicsDeviceVendor));
				d  .add("SystemInfo/graphicsDeviceVendorID"                        , string.Concat("", SystemInfo.graphicsDeviceVendorID));
				d  .add("SystemInfo/graphicsDeviceVersion"                         , string.Concat("", SystemInfo.graphicsDeviceVersion));
				d  .add("SystemInfo/graphicsMemorySize"                            , string.Concat("", SystemInfo.graphicsMemorySize));
				d  .add("SystemInfo/graphicsMultiThreaded"                         , string.Concat("", SystemInfo.graphicsMultiThreaded));
				d  .add("SystemInfo/graphicsShaderLevel"                           , string.Concat("", SystemInfo.graphicsShaderLevel));
				d  .add("SystemInfo/graphicsUVStartsAtTop"                         , string.Concat("", SystemInfo.graphicsUVStartsAtTop));
				d  .add("SystemInfo/hasDynamicUniformArrayIndexingInFragmentShaders", string.Concat("", SystemInfo.hasDynamicUniformArrayIndexingInFragmentShaders));
				d  .add("SystemInfo/hasHiddenSurfaceRemovalOnGPU"                  , string.Concat("", SystemInfo.hasHiddenSurfaceRemovalOnGPU));
				d  .add("SystemInfo/maxCubemapSize"                                , string.Concat("", SystemInfo.maxCubemapSize));
				d  .add("SystemInfo/maxTextureSize"                                , string.Concat("", SystemInfo.maxTextureSize));
				d  .add("SystemInfo/npotSupport"                                   , string.Concat("", SystemInfo.npotSupport));
				d  .add("SystemInfo/operatingSystem"                               , string.Concat("", SystemInfo.operatingSystem));
				d  .add("SystemInfo/operatingSystemFamily"                         , string.Concat("", SystemInfo.operatingSystemFamily));
				d  .add("SystemInfo/processorCount"                                , string.Concat("", SystemInfo.processorCount));
				d  .add("SystemInfo/processorFrequency"                            , string.Concat("", SystemInfo.processorFrequency));
				d  .add("SystemInfo/processorType"                                 , string.Concat("", SystemInfo.processorType));
				d  .add("SystemInfo/supportedRenderTargetCount"                    , string.Concat("", SystemInfo.supportedRenderTargetCount));
				d  .add("SystemInfo/supports2DArrayTextures"                       , string.Concat("", SystemInfo.supports2DArrayTextures));
				d  .add("SystemInfo/supports32bitsIndexBuffer"                     , string.Concat("", SystemInfo.supports32bitsIndexBuffer));
				d  .add("SystemInfo/supports3DRenderTextures"                      , string.Concat("", SystemInfo.supports3DRenderTextures));
				d  .add("SystemInfo/supports3DTextures"                            , string.Concat("", SystemInfo.supports3DTextures));
				d  .add("SystemInfo/supportsAccelerometer"                         , string.Concat("", SystemInfo.supportsAccelerometer));
				d  .add("SystemInfo/supportsAsyncCompute"                          , string.Concat("", SystemInfo.supportsAsyncCompute));
				d  .add("SystemInfo/supportsAsyncGPUReadback"                      , string.Concat("", SystemInfo.supportsAsyncGPUReadback));
				d  .add("SystemInfo/supportsAudio"                                 , string.Concat("", SystemInfo.supportsAudio));
				d  .add("SystemInfo/supportsComputeShaders"                        , string.Concat("", SystemInfo.supportsComputeShaders));
				d  .add("SystemInfo/supportsCubemapArrayTextures"                  , string.Concat("", SystemInfo.supportsCubemapArrayTextures));
				d  .add("SystemInfo/supportsGPUFence"                              , string.Concat("", SystemInfo.supportsGPUFence));
				d  .add("SystemInfo/supportsGyroscope"                             , string.Concat("", SystemInfo.supportsGyroscope));
				d  .add("SystemInfo/supportsHardwareQuadTopology"                  , string.Concat("", SystemInfo.supportsHardwareQuadTopology));
				d  .add("SystemInfo/supportsImageEffects"                          , string.Concat("", SystemInfo.supportsImageEffects));
				d  .add("SystemInfo/supportsInstancing"                            , string.Concat("", SystemInfo.supportsInstancing));
				d  .add("SystemInfo/supportsLocationService"                       , string.Concat("", SystemInfo.supportsLocationService));
				d  .add("SystemInfo/supportsMipStreaming"                          , string.Concat("", SystemInfo.supportsMipStreaming));
				d  .add("SystemInfo/supportsMotionVectors"                         , string.Concat("", SystemInfo.supportsMotionVectors));
				d  .add("SystemInfo/supportsMultisampleAutoResolve"                , string.Concat("", SystemInfo.supportsMultisampleAutoResolve));
				d  .add("SystemInfo/supportsMultisampledTextures"                  , string.Concat("", SystemInfo.supportsMultisampledTextures));
				d  .add("SystemInfo/supportsRawShadowDepthSampling"                , string.Concat("", SystemInfo.supportsRawShadowDepthSampling));
				d  .add("SystemInfo/supportsRenderToCubemap"                       , string.Concat("", SystemInfo.supportsRenderToCubemap));
				d  .add("SystemInfo/supportsSeparatedRenderTargetsBlend"           , string.Concat("", SystemInfo.supportsSeparatedRenderTargetsBlend));
				d  .add("SystemInfo/supportsShadows"                               , string.Concat("", SystemInfo.supportsShadows));
				d  .add("SystemInfo/supportsSparseTextures"                        , string.Concat("", SystemInfo.supportsSparseTextures));
				d  .add("SystemInfo/supportsTextureWrapMirrorOnce"                 , string.Concat("", SystemInfo.supportsTextureWrapMirrorOnce));
				d  .add("SystemInfo/supportsVibration"                             , string.Concat("", SystemInfo.supportsVibration));
				d  .add("SystemInfo/systemMemorySize"                              , string.Concat("", SystemInfo.systemMemorySize));
				d  .add("SystemInfo/unsupportedIdentifier"                         , string.Concat("", SystemInfo.unsupportedIdentifier));
				d  .add("SystemInfo/usesReversedZBuffer"                           , string.Concat("", SystemInfo.usesReversedZBuffer));
				d  .add("SystemInfo/usesReversedZBuffer"                           , string.Concat("", SystemInfo.usesReversedZBuffer));

		// JsonUtility.ToJson with prettyPrint true produces indented JSON.
		return JsonUtility.ToJson(d, true);
	}

	/// <summary>
	/// Appends one line to the panel text only when instance exists and admin is true. The text
	/// keeps growing until AdminLogClose empties it.
	/// </summary>
	public static void admin_log(string str)
	{
		if(!instance)
		{
			return;
		}

		if(!admin)
		{
			return;
		}

		instance.AdminLogText.text = instance.AdminLogText.text + str + "\n";
	}

	/// <summary>
	/// Shows the device report in the panel, if admin, and sends it to the server as a "ping", just
	/// as send_info does.
	/// </summary>
	public void AdminLogInfo()
	{
		string info = AdminAllInfo();

		admin_log(info);

		Dictionary<string,string> post = new Dictionary<string, string>();

		post.Add("action", "ping");
		post.Add("info",   info    );

		call(post);
	}

	/// <summary>
	/// Empties the accumulated log text as well as hiding the panel.
	/// </summary>
	public void AdminLogClose()
	{
		AdminLogText.text     = "";
		AdminLogObject.SetActive(false);
	}

	public void AdminLogOpen()
	{
		// Only shows the panel; Start hides it at launch.
		AdminLogObject.SetActive(true);
	}
}
