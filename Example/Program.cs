// The start: does the engine's part (frames, about 60 a second) and the screens' part (one command a line).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;

static class Program
{
	static void Main (string[] args)
	{
		// The first argument, the API base URL, is required and is stored before ServerConnect is
		// added.
		PlayerPrefs.SetString ("ApiUrl", args [0]);
		var scene = new GameObject ();
		// Every component added here is kept so that "quit" can destroy each one, running its
		// OnDestroy.
		var components = new List<MonoBehaviour> { scene.AddComponent<ServerConnect> () };
		var lines = new BlockingCollection<string> ();
		// Console.ReadLine blocks, so input is read on a background thread; at end of input "quit"
		// is queued so the loop still ends.
		new Thread (() => {
			for (string input; (input = Console.ReadLine ()) != null;)
				lines.Add (input);
			lines.Add ("quit");
		}) { IsBackground = true }.Start ();
		var waitUntil = DateTime.Now;
		for (var line = ""; line != "quit"; Thread.Sleep (16)) {
			// While a "wait" is in force no line is taken, but frames keep running so replies can
			// still arrive; "wait 2" holds later commands for about two seconds.
			if (DateTime.Now >= waitUntil && lines.TryTake (out line)) {
				var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				var name = words.Length > 0 ? words [0] : "";
				var server = ServerConnect.Instance;
				// The callbacks print "name: ..." and may fire frames later from coroutines, so
				// "login a b" prints "login: ok" only once the server answers.
				Func<object, string> json = JsonConvert.SerializeObject;
				Action<object> print = text => Console.WriteLine (name + ": " + text);
				Action ok = () => print ("ok");
				Action<LogInFailReason> fail = reason => print ("fail " + reason);
				Action<string> failed = error => print ("fail " + error);
				Action info = () => print (json (server.CurrentPlayerInfo));
				// A missing argument, a bad number or an exception thrown during the call is
				// printed as "name: error ..." and the loop goes on.
				try {
					switch (name) {
					case "register": server.Register (words [1], words [2], words [3], ok, fail); break;
					case "login": server.LogIn (words [1], words [2], ok, fail); break;
					case "logout": server.LogOut (); print ("PlayerHasToken " + server.PlayerHasToken); break;
					case "confirm": server.ConfirmEmail (words [1], ok, fail); break;
					case "resend": server.ResendCode (); break;
					case "info": server.UpdatePlayerInfo (info, fail); break;
					case "chips": server.RequestFreeChips (info, failed); break;
					case "buy": server.ConfirmProductPurchase (words [1], words [2], id => print ("ok " + id), failed); break;
					case "enter":
						server.EnterRoom (e => print ("event " + json (e)), s => print ("settings " + json (s)), () => print ("connected"),
							error => print ("lost " + error), () => print ("need to log in"));
						break;
					case "check": server.SendCheckCommand (); break;
					case "raise": server.SendRiseCommand (int.Parse (words [1])); break;
					case "pass": server.SendPassCommand (); break;
					case "allin": server.SendAllInCommand (); break;
					case "leave": server.LeaveRoom (); break;
					// url is set after AddComponent, which only runs Awake; Start runs in the next
					// Engine.Frame, so it already sees the url.
					case "echo": var echo = scene.AddComponent<EchoTest> (); echo.url = words [1]; components.Add (echo); break;
					case "transport": var transport = scene.AddComponent<UnityTransportLayer> (); transport.url = words [1]; components.Add (transport); break;
					case "wait": waitUntil = DateTime.Now.AddSeconds (double.Parse (words [1])); break;
					case "quit": components.ForEach (UnityEngine.Object.Destroy); break;
					default: print ("unknown command"); break;
					}
				} catch (Exception e) {
					print ("error " + e.Message);
				}
			}
			Engine.Frame ();
		}
	}
}
