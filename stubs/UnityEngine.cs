// A plain stand-in for the Unity engine: only the members that the game's scripts and the start call.
// The host runs the frames with EngineHost.RunFrame.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class MonoBehaviour
	{
		public GameObject gameObject { get; internal set; }
		internal bool started;

		public static void print (object message)
		{
			Debug.Log (message);
		}

		// Nothing is unloaded when a scene loads here, so every object outlives it already.
		public static void DontDestroyOnLoad (GameObject target)
		{
		}

		// Runs the coroutine through at once; a yielded WWW has finished already.
		public void StartCoroutine (IEnumerator routine)
		{
			while (routine.MoveNext ()) {
			}
		}

		public void Invoke (string methodName, float time)
		{
			EngineHost.invokes.Add (new KeyValuePair<float, Action> (Time.time + time, () => {
				if (!EngineHost.Call (this, methodName))
					Debug.Log ("Trying to Invoke method: " + GetType ().Name + "." + methodName + " couldn't be called.");
			}));
		}
	}

	public class GameObject
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal List<MonoBehaviour> components = new List<MonoBehaviour> ();
		public string name;
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name)
		{
			this.name = name;
			all.Add (this);
		}

		// As in the engine, an object stands for true where a bool is wanted.
		public static implicit operator bool (GameObject o)
		{
			return !(o is null);
		}

		public T AddComponent<T> () where T : MonoBehaviour, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			EngineHost.Call (component, "Awake");
			return component;
		}

		public T GetComponent<T> () where T : MonoBehaviour
		{
			return components.Find (c => c is T) as T;
		}

		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public static GameObject Find (string name)
		{
			return all.Find (o => o.name == name);
		}

		public void SendMessage (string methodName, SendMessageOptions options)
		{
			SendMessage (methodName, null, options);
		}

		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour component in components.ToArray ())
				received |= EngineHost.Call (component, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.Log ("SendMessage " + methodName + " has no receiver!");
		}
	}

	/// The host's side of the engine: it runs the frames and can start play anew.
	public static class EngineHost
	{
		internal static List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>> ();

		// Calls the component's method of that name, private ones too; false when it has none.
		// An exception is logged, as the engine logs it, and play goes on.
		internal static bool Call (MonoBehaviour component, string methodName, object value = null)
		{
			MethodInfo method = component.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
				return false;
			try {
				method.Invoke (component, method.GetParameters ().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e) {
				Debug.Log (e.InnerException);
			}
			return true;
		}

		static List<MonoBehaviour> activeComponents ()
		{
			List<MonoBehaviour> found = new List<MonoBehaviour> ();
			foreach (GameObject o in GameObject.all.ToArray ())
				if (o.activeSelf)
					found.AddRange (o.components);
			return found;
		}

		/// One frame: Start on components not yet started, Update, then the Invokes that fall due.
		public static void RunFrame (float seconds = 0.02f, params KeyCode[] pressed)
		{
			Input.pressed = pressed;
			foreach (MonoBehaviour component in activeComponents ())
				if (!component.started) {
					component.started = true;
					Call (component, "Start");
				}
			foreach (MonoBehaviour component in activeComponents ())
				Call (component, "Update");
			Input.pressed = new KeyCode[0];
			Time.time += seconds * Time.timeScale;
			foreach (KeyValuePair<float, Action> due in invokes.FindAll (i => i.Key <= Time.time)) {
				invokes.Remove (due);
				due.Value ();
			}
		}

		/// Forgets every object, pending Invoke, saved pref and scene: play starts anew.
		public static void Reset ()
		{
			GameObject.all.Clear ();
			invokes.Clear ();
			PlayerPrefs.prefs.Clear ();
			Time.time = 0;
			Time.timeScale = 1;
			Application.loadedLevelName = string.Empty;
			Application.hasQuit = false;
			AndroidJavaClass.referrer = null;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	public static class Input
	{
		internal static KeyCode[] pressed = new KeyCode[0];

		public static bool GetKeyDown (KeyCode key)
		{
			return Array.IndexOf (pressed, key) >= 0;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float timeScale = 1;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static bool hasQuit { get; internal set; }

		public static void Quit ()
		{
			hasQuit = true;
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> prefs = new Dictionary<string, string> ();

		public static bool HasKey (string key)
		{
			return prefs.ContainsKey (key);
		}

		public static void SetString (string key, string value)
		{
			prefs[key] = value;
		}

		public static string GetString (string key)
		{
			return prefs.TryGetValue (key, out string value) ? value : string.Empty;
		}

		public static void SetInt (string key, int value)
		{
			prefs[key] = value.ToString ();
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return prefs.TryGetValue (key, out string value) ? int.Parse (value) : defaultValue;
		}
	}

	public class TextAsset
	{
		public string text { get; private set; }

		internal TextAsset (string text)
		{
			this.text = text;
		}
	}

	public static class Resources
	{
		// Finds path.* in the Resources folder beside the built program.
		public static TextAsset Load (string path)
		{
			string folder = Path.Combine (AppContext.BaseDirectory, "Resources");
			string[] files = Directory.Exists (folder) ? Directory.GetFiles (folder, path + ".*") : new string[0];
			return files.Length > 0 ? new TextAsset (File.ReadAllText (files[0])) : null;
		}
	}

	/// Downloads at once: http and https, file:// and plain paths from disk.
	public class WWW
	{
		public string error { get; private set; }
		byte[] bytes = new byte[0];

		public WWW (string url)
		{
			try {
				if (url.StartsWith ("http://") || url.StartsWith ("https://")) {
					using (HttpClient client = new HttpClient ())
						bytes = client.GetByteArrayAsync (url).GetAwaiter ().GetResult ();
				} else {
					bytes = File.ReadAllBytes (url.StartsWith ("file://") ? new Uri (url).LocalPath : url);
				}
			} catch (Exception e) {
				error = e.Message;
			}
		}

		public string text {
			get { return Encoding.UTF8.GetString (bytes); }
		}

		// Width and height come from a PNG's header.
		public Texture2D texture {
			get {
				bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
				return new Texture2D {
					width = png ? BinaryPrimitives.ReadInt32BigEndian (bytes.AsSpan (16)) : 0,
					height = png ? BinaryPrimitives.ReadInt32BigEndian (bytes.AsSpan (20)) : 0
				};
			}
		}
	}

	public class Texture2D
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public struct Vector2
	{
		public static Vector2 zero;
	}

	public struct Rect
	{
		public Rect (float x, float y, float width, float height)
		{
		}
	}

	// Nothing is drawn here, so a sprite holds nothing.
	public class Sprite
	{
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite ();
		}
	}

	/// Stand-in for the Android side: getReferrernow of the game's activity answers the install
	/// referrer that the host gave.
	public class AndroidJavaClass
	{
		public static string referrer;
		string className;

		public AndroidJavaClass (string className)
		{
			this.className = className;
		}

		public T CallStatic<T> (string methodName)
		{
			if (className == "com.example.passmsg.MainActivity" && methodName == "getReferrernow")
				return (T)(object)referrer;
			throw new Exception ("No static method " + methodName + " in " + className);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static List<string> scenes = new List<string> ();

		// Loads at once: the scene becomes the loaded level and every component gets OnLevelWasLoaded.
		public static void LoadSceneAsync (string sceneName)
		{
			if (!scenes.Contains (sceneName))
				scenes.Add (sceneName);
			Application.loadedLevelName = sceneName;
			foreach (GameObject o in GameObject.all.ToArray ())
				foreach (MonoBehaviour component in o.components.ToArray ())
					EngineHost.Call (component, "OnLevelWasLoaded", scenes.IndexOf (sceneName));
		}
	}
}
