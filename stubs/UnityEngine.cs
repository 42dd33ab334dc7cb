// Stand-in for the Unity engine: only what the client's scripts call, and the player loop that Unity runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();

		public static void Frame ()
		{
			foreach (var behaviour in behaviours.ToArray ()) {
				if (!behaviour.started) {
					behaviour.started = true;
					if (behaviour.Call ("Start") is IEnumerator routine)
						behaviour.StartCoroutine (routine);
				}
				behaviour.Call ("Update");
				behaviour.StepCoroutines ();
			}
		}
	}

	public class Object
	{
		/// <summary>
		/// Destroys at once and skips OnDisable; Unity delays destruction until after the current
		/// frame's updates and calls OnDisable before OnDestroy.
		/// </summary>
		public static void Destroy (Object obj)
		{
			if (obj is MonoBehaviour behaviour && Engine.behaviours.Remove (behaviour)) {
				behaviour.StopAllCoroutines ();
				behaviour.Call ("OnDestroy");
			}
		}
	}

	public class GameObject : Object
	{
		public T AddComponent<T> () where T : MonoBehaviour, new ()
		{
			var component = new T ();
			Engine.behaviours.Add (component);
			// Only Awake runs here; Unity also calls OnEnable when adding a component.
			component.Call ("Awake");
			return component;
		}
	}

	public class MonoBehaviour : Object
	{
		internal bool started;
		readonly List<Coroutine> coroutines = new List<Coroutine> ();

		internal object Call (string method)
		{
			try {
				return GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, null);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
				return null;
			}
		}

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			var coroutine = new Coroutine { routine = routine };
			coroutines.Add (coroutine);
			coroutine.Step ();
			return coroutine;
		}

		public void StopCoroutine (IEnumerator routine)
		{
			foreach (var coroutine in coroutines)
				coroutine.done |= coroutine.routine == routine;
		}

		public void StopAllCoroutines ()
		{
			foreach (var coroutine in coroutines)
				coroutine.done = true;
		}

		internal void StepCoroutines ()
		{
			foreach (var coroutine in coroutines.ToArray ())
				if (!coroutine.done && !coroutine.Waiting)
					coroutine.Step ();
			coroutines.RemoveAll (coroutine => coroutine.done);
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal bool done;

		internal bool Waiting {
			get { return routine.Current is Coroutine c && !c.done || routine.Current is WWW www && !www.isDone || routine.Current is WaitForSeconds wait && Time.time < wait.end; }
		}

		internal void Step ()
		{
			try {
				done = !routine.MoveNext ();
			} catch (Exception e) {
				Debug.LogError (e);
				done = true;
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float end;

		public WaitForSeconds (float seconds)
		{
			end = Time.time + seconds;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.Error.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Log ("Error: " + message);
		}

		public static void LogFormat (string format, params object[] args)
		{
			Log (args.Length == 0 ? format : string.Format (format, args));
		}

		public static void LogErrorFormat (string format, params object[] args)
		{
			LogError (args.Length == 0 ? format : string.Format (format, args));
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept only in memory for this process; Unity's PlayerPrefs are saved to disk.
		/// </summary>
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();

		public static string GetString (string key, string defaultValue)
		{
			return values.TryGetValue (key, out var value) ? value : defaultValue;
		}

		public static void SetString (string key, string value)
		{
			values [key] = value;
		}
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew ();

		/// <summary>
		/// Read live from a stopwatch, so it changes within a frame; Unity's Time.time stays fixed
		/// during a frame and follows timeScale.
		/// </summary>
		public static float time { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient ();
		public readonly string url;
		public string text;
		public string error;
		public readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string> ();
		readonly Task loading;

		public bool isDone { get { return loading.IsCompleted; } }

		public WWW (string url) : this (url, null, null)
		{
		}

		public WWW (string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent (postData);
				foreach (var header in headers)
					request.Content.Headers.TryAddWithoutValidation (header.Key, header.Value);
			}
			loading = Load (request);
		}

		async Task Load (HttpRequestMessage request)
		{
			try {
				var response = await client.SendAsync (request);
				text = await response.Content.ReadAsStringAsync ();
				var status = (int)response.StatusCode + " " + response.ReasonPhrase;
				responseHeaders ["STATUS"] = "HTTP/" + response.Version + " " + status;
				if (!response.IsSuccessStatusCode)
					error = status;
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}
}
