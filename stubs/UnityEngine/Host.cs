// Host-facing side of the engine stand-in (what the start program, the example and tests drive), with the frame loop, coroutines, time, input, screen, application, logging, resources and player prefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		public static int ScreenWidth = 1080, ScreenHeight = 1920;
		public static float ScreenDpi = 440;
		public static RuntimePlatform Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Environment.GetEnvironmentVariable("UNITY_PLATFORM") ?? "Android");
		public static List<Touch> Touches = new List<Touch>();
		public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static bool QuitRequested;
		public static string PlayerPrefsPath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

		public static void RegisterResource(string path, Object asset)
		{
			s_Resources[path] = asset;
		}

		public static void RunFrame(float deltaTime)
		{
			Engine.s_Frame++;
			Engine.s_InFrame = true;
			Time.deltaTime = deltaTime;
			Time.s_Time += deltaTime;

			Behaviour[] behaviours = Engine.s_Behaviours.ToArray();
			foreach (Behaviour b in behaviours)
				if (b.m_Live && !b.m_Started) {
					b.m_Started = true;
					Engine.Call(b, "Start");
				}
			foreach (Behaviour b in behaviours)
				if (b.m_Live && b.m_Started)
					Engine.Call(b, "Update");
			// Animators update here before yield-null and WaitForSeconds coroutines resume; Unity
			// resumes those right after Update, before animation.
			foreach (Behaviour b in behaviours)
				if (b is Animator a && a.m_Live && a.runtimeAnimatorController != null)
					a.UpdateAnimator(deltaTime);

			foreach (Coroutine c in Engine.s_Coroutines.ToArray())
				if (!c.m_Done && !c.m_EndOfFrame && c.m_Frame <= Engine.s_Frame && c.m_Time <= Time.s_Time + 1e-6)
					c.Step();
			Engine.s_EndOfFrame = true;
			foreach (Coroutine c in Engine.s_Coroutines.ToArray())
				if (!c.m_Done && c.m_EndOfFrame && c.m_Frame <= Engine.s_Frame)
					c.Step();
			Engine.s_Coroutines.RemoveAll(c => c.m_Done);

			Touches.Clear();
			KeysDown.Clear();
			Engine.s_InFrame = Engine.s_EndOfFrame = false;
		}

		public static void Reset()
		{
			foreach (GameObject g in Engine.s_Objects) {
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
					c.m_Destroyed = true;
			}
			foreach (Coroutine c in Engine.s_Coroutines)
				c.m_Done = true;
			Engine.s_Objects.Clear();
			Engine.s_Behaviours.Clear();
			Engine.s_Coroutines.Clear();
			Engine.s_Frame = 0;
			s_Resources.Clear();
			Touches.Clear();
			KeysDown.Clear();
			QuitRequested = false;
			Time.s_Time = 0;
			Time.deltaTime = 0;
			Shader.s_Globals.Clear();
			RenderTexture.active = null;
			LayerMask.s_Custom.Clear();
			AudioListener.volume = 1;
			PlayerPrefs.s_Values = null;
		}
	}

	public sealed class Coroutine
	{
		readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		internal bool m_Done, m_EndOfFrame;
		internal int m_Frame;
		internal double m_Time;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		// Runs to the next yield and records what it waits for.
		internal void Step()
		{
			if (!m_Routine.MoveNext()) {
				m_Done = true;
				m_Owner.m_Coroutines.Remove(this);
				return;
			}
			object y = m_Routine.Current;
			m_EndOfFrame = y is WaitForEndOfFrame;
			m_Frame = Engine.s_Frame + (m_EndOfFrame && Engine.s_InFrame && !Engine.s_EndOfFrame ? 0 : 1);
			// WaitForSecondsRealtime counts game time here, like WaitForSeconds; in Unity it waits
			// on unscaled real time.
			m_Time = Time.s_Time + (y is WaitForSeconds w ? w.m_Seconds : y is WaitForSecondsRealtime r ? r.m_Seconds : 0);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForSecondsRealtime
	{
		internal readonly float m_Seconds;
		public WaitForSecondsRealtime(float time) { m_Seconds = time; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public static class Time
	{
		internal static double s_Time;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Advances by the step each RunFrame is given rather than by the clock.
		/// </summary>
		public static float time { get { return (float)s_Time; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static int touchCount { get { return Host.Touches.Count; } }
		public static Touch GetTouch(int index) { return Host.Touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return Host.KeysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return Host.ScreenWidth; } }
		public static int height { get { return Host.ScreenHeight; } }
		public static float dpi { get { return Host.ScreenDpi; } }
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return Host.Platform; } }

		public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }

		public static void Quit()
		{
			// Only sets the flag the host checks, so the caller keeps running; prefs are then
			// saved, as Unity does when the player quits.
			Host.QuitRequested = true;
			PlayerPrefs.Save();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Host.s_Resources.TryGetValue(path, out Object o) ? o : null; }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Int values only; Unity's PlayerPrefs also keeps floats and strings, and stores them per
		/// platform rather than in one text file.
		/// </summary>
		internal static Dictionary<string, int> s_Values;

		// Read from the file on first use, one key=value a line.
		static Dictionary<string, int> Values
		{
			get {
				if (s_Values == null) {
					s_Values = new Dictionary<string, int>();
					if (File.Exists(Host.PlayerPrefsPath))
						foreach (string line in File.ReadAllLines(Host.PlayerPrefsPath)) {
							int i = line.LastIndexOf('=');
							if (i > 0)
								s_Values[line.Substring(0, i)] = int.Parse(line.Substring(i + 1));
						}
				}
				return s_Values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in Values)
				lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(Host.PlayerPrefsPath, lines);
		}
	}

	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();
		/// <summary>
		/// Always below 1, since NextDouble never reaches 1; Unity's Random.value can return 1.
		/// </summary>
		public static float value { get { return (float)s_Random.NextDouble(); } }
	}

	public class WWW
	{
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
