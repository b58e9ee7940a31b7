// A plain stand-in for the Unity engine, which is not rebuilt here: only what the scripts and the
// game's own classes call. The host (example/) builds the scene, feeds Input for each frame and
// calls each behaviour's methods by name, as the engine does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = string.Empty;

		// The engine removes the object from its scene; here it is only deactivated.
		public static void Destroy(Object obj)
		{
			(obj as GameObject)?.SetActive(false);
		}
	}

	public class GameObject : Object
	{
		public bool activeSelf { get; private set; } = true;

		public void SetActive(bool value)
		{
			activeSelf = value;
		}
	}

	public class MonoBehaviour : Object
	{
		public GameObject gameObject { get; } = new GameObject();

		// Calls the behaviour's method of that name, private ones included, if it has one.
		public void SendMessage(string methodName)
		{
			GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	// Stands in for the sound device: it says on the console which sound played.
	public class AudioSource : Object
	{
		public void Play()
		{
			Console.WriteLine("(sound " + name + ")");
		}

		public void PlayDelayed(float delay)
		{
			Console.WriteLine("(sound " + name + " after " + delay + " s)");
		}
	}

	public enum KeyCode
	{
		Escape,
		LeftControl,
		LeftAlt,
		X
	}

	public enum TouchPhase
	{
		Began,
		Ended,
		Canceled
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// The host sets the input of each frame before it calls Update.
	public static class Input
	{
		public static bool touchSupported = false;
		public static Touch[] touches = new Touch[0];
		public static List<KeyCode> keysHeld = new List<KeyCode>();
		public static List<KeyCode> keysReleased = new List<KeyCode>();
		public static List<int> mouseButtonsReleased = new List<int>();

		public static int touchCount
		{
			get { return touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return keysHeld.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysReleased.Contains(key);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseButtonsReleased.Contains(button);
		}
	}

	public static class Time
	{
		// The host's frame time.
		public static float deltaTime = 0.1f;
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
		public static bool showCursor = true;
	}

	public static class Random
	{
		private static System.Random m_Random = new System.Random();

		// The upper bound is exclusive.
		public static int Range(int min, int max)
		{
			return m_Random.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}
	}

	public static class Application
	{
		// The scene that the game loaded last; null until it loads one.
		public static string loadedLevelName = null;

		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
		}
	}

	// Player preferences, kept in a file beside the program so that the next run reads them back.
	public static class PlayerPrefs
	{
		private static readonly string m_Path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		private static Dictionary<string, int> m_Values = null;

		private static Dictionary<string, int> Values()
		{
			if (m_Values == null)
			{
				m_Values = new Dictionary<string, int>();
				if (File.Exists(m_Path))
				{
					foreach (string line in File.ReadAllLines(m_Path))
					{
						string[] pair = line.Split('=');
						m_Values[pair[0]] = int.Parse(pair[1]);
					}
				}
			}
			return m_Values;
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values()[key] = value;
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in Values())
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(m_Path, lines);
		}
	}
}
