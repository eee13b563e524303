// Stand-in for the Unity engine: time, input, stored preferences, the device's information and the
// small value types, with only the members that this project calls. Unity itself is not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		/// <summary>
		/// Identity here has no components, while Unity's Quaternion.identity is (0, 0, 0, 1).
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public enum KeyCode
	{
		None,
		U
	}

	public static class Time
	{
		public static float timeScale = 1f;

		public static float realtimeSinceStartup { get { return (float) (engine_loop.clock.Elapsed.TotalSeconds + engine_loop.offset); } }
	}

	/// <summary>
	/// There is no keyboard or mouse here: a test presses a key for the next frame.
	/// </summary>
	public static class Input
	{
		public static Vector3 mousePosition = Vector3.zero;
		internal static HashSet<KeyCode> keys_up = new HashSet<KeyCode>();

		public static void press(KeyCode key)
		{
			keys_up.Add(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keys_up.Contains(key);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Does nothing, while Unity's call unloads unreferenced assets and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public static class JsonUtility
	{
		public static string ToJson(object target, bool prettyPrint = false)
		{
			// System.Text.Json also writes public properties, which Unity's JsonUtility skips.
			return JsonSerializer.Serialize(target, target.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
		}
	}

	/// <summary>
	/// Kept in a file in Application.persistentDataPath, written at each change, so a second start finds them.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string,string> values = null;
		private static string values_file = null;

		private static Dictionary<string,string> prefs()
		{
			string file = Path.Combine(Application.persistentDataPath, "prefs.json");

			if(file != values_file)
			{
				values_file = file;
				values      = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string,string>>(File.ReadAllText(file)) : new Dictionary<string,string>();
			}

			return values;
		}

		public static int GetInt(string key)
		{
			int value = 0;
			// Reads any stored text as a number, so SetString("k", "5") then GetInt("k") gives 5;
			// Unity keeps types apart and gives 0 there.
			int.TryParse(GetString(key), out value);
			return value;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static string GetString(string key)
		{
			string value;
			return prefs().TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			prefs()[key] = value;
			Save();
		}

		public static bool HasKey(string key)
		{
			return prefs().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			prefs().Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			prefs().Clear();
			Save();
		}

		public static void Save()
		{
			string text = JsonSerializer.Serialize(prefs());

			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(values_file, text);
		}
	}

	public static class Application
	{
		/// <summary>
		/// A writable field here, so the data folder can be moved; in Unity it is a read-only
		/// property.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
		public static string temporaryCachePath = Path.GetTempPath();
		public static string dataPath = AppContext.BaseDirectory;
		public static bool isPlaying = true, isFocused = true;
		public static int targetFrameRate;
		public static string absoluteURL, buildGUID, cloudProjectId, companyName, consoleLogPath, identifier, installerName, productName, streamingAssetsPath, unityVersion, version;
		public static bool genuine, genuineCheckAvailable, isBatchMode, isConsolePlatform, isEditor, isMobilePlatform, runInBackground;
		public static object backgroundLoadingPriority, installMode, internetReachability, platform, sandboxType, systemLanguage;

		// There is no browser here.
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}

	public static class Screen
	{
		public static int width, height, sleepTimeout;
		public static float dpi;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown, fullScreen;
		public static object currentResolution, fullScreenMode, orientation, safeArea;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
		public static string deviceName = Environment.MachineName, operatingSystem = RuntimeInformation.OSDescription, unsupportedIdentifier = "n/a";
		public static int processorCount = Environment.ProcessorCount;
		// This machine has no graphics device: the stand-in's device supports instancing and has 1024 MB.
		public static bool supportsInstancing = true;
		public static int graphicsMemorySize = 1024;
		public static float batteryLevel;
		public static string deviceModel, graphicsDeviceName, graphicsDeviceVendor, graphicsDeviceVersion, processorType;
		public static int graphicsDeviceID, graphicsDeviceVendorID, graphicsShaderLevel, maxCubemapSize, maxTextureSize, processorFrequency, supportedRenderTargetCount, systemMemorySize;
		public static object batteryStatus, copyTextureSupport, deviceType, graphicsDeviceType, npotSupport, operatingSystemFamily;
		public static bool graphicsMultiThreaded, graphicsUVStartsAtTop, hasDynamicUniformArrayIndexingInFragmentShaders, hasHiddenSurfaceRemovalOnGPU, usesReversedZBuffer;
		public static bool supports2DArrayTextures, supports32bitsIndexBuffer, supports3DRenderTextures, supports3DTextures, supportsAccelerometer, supportsAsyncCompute, supportsAsyncGPUReadback, supportsAudio;
		public static bool supportsComputeShaders, supportsCubemapArrayTextures, supportsGPUFence, supportsGyroscope, supportsHardwareQuadTopology, supportsImageEffects, supportsLocationService, supportsMipStreaming;
		public static bool supportsMotionVectors, supportsMultisampleAutoResolve, supportsMultisampledTextures, supportsRawShadowDepthSampling, supportsRenderToCubemap, supportsSeparatedRenderTargetsBlend;
		public static bool supportsShadows, supportsSparseTextures, supportsTextureWrapMirrorOnce, supportsVibration;
	}

	public class WWWForm
	{
		internal Dictionary<string,string> fields = new Dictionary<string,string>();

		public void AddField(string fieldName, string value)
		{
			// A field name given twice keeps only its last value, while Unity's WWWForm sends
			// both.
			fields[fieldName] = value;
		}
	}
}
