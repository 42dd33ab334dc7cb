using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Runs the game server stand-in once, and the client's components the engine's way, frame by frame.
public class ClientTest : IDisposable
{
	readonly StringWriter log = new StringWriter ();
	readonly TextWriter output;
	readonly List<MonoBehaviour> components = new List<MonoBehaviour> ();
	protected readonly ServerConnect connect;

	static ClientTest ()
	{
		GameServer.Start (new string[0]);
	}

	public ClientTest ()
	{
		// Synchronized because the server's threads print codes while the test reads Log, which
		// locks this same wrapper.
		output = TextWriter.Synchronized (log);
		Console.SetOut (output);
		Console.SetError (output);
		PlayerPrefs.SetString ("ApiUrl", "http://127.0.0.1:8889/v0");
		connect = Add<ServerConnect> ();
	}

	public void Dispose ()
	{
		components.ForEach (UnityEngine.Object.Destroy);
	}

	protected T Add<T> () where T : MonoBehaviour, new ()
	{
		var component = new GameObject ().AddComponent<T> ();
		components.Add (component);
		return component;
	}

	protected string Log {
		get {
			lock (output)
				return log.ToString ();
		}
	}

	protected static void RunUntil (Func<bool> done)
	{
		var end = DateTime.Now.AddSeconds (10);
		while (!done ()) {
			// Gives up after 10 seconds; the 5 ms sleep lets network tasks on other threads
			// progress between frames.
			Assert.True (DateTime.Now < end, "no answer in time");
			Engine.Frame ();
			Thread.Sleep (5);
		}
	}

	protected static object Answer (Action<Action<object>> call)
	{
		object answer = null;
		call (a => answer = a);
		RunUntil (() => answer != null);
		return answer;
	}

	protected static object Reply (Action<Action, Action<LogInFailReason>> call)
	{
		return Answer (done => call (() => done ("ok"), reason => done (reason)));
	}

	protected string Register (ServerConnect player)
	{
		var email = Guid.NewGuid () + "@example.com";
		Assert.Equal ("ok", Reply ((ok, fail) => player.Register (email, "secret", "Ann", ok, fail)));
		return email;
	}

	protected MatchCollection Codes (string email)
	{
		return Regex.Matches (Log, "Code for " + Regex.Escape (email) + ": (\\d+)");
	}
}
