// Stand-in for the game's server, not the server: REST under /v0 and the room websocket, in memory.
// Its billing answers unpaid (402) unless a test sets Paid.
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;

public static class GameServer
{
	class Account { public string Email, Password, Code, Token; public PlayerInfo Info; }

	record Seat (Account Player, System.Net.WebSockets.WebSocket Socket) { public int Bid; }

	public static bool Paid;
	static readonly List<Account> accounts = new List<Account> ();
	static readonly List<Seat> seats = new List<Seat> ();
	static int seq;
	static string status = "";

	static void Main (string[] args)
	{
		Start (args).WaitForShutdown ();
	}

	public static WebApplication Start (string[] args)
	{
		var builder = WebApplication.CreateBuilder (args);
		builder.WebHost.UseUrls (builder.Configuration ["urls"] ?? "http://127.0.0.1:8889;http://127.0.0.1:8888");
		builder.Logging.SetMinimumLevel (LogLevel.Warning);
		builder.Services.ConfigureHttpJsonOptions (options => {
			options.SerializerOptions.IncludeFields = true;
			options.SerializerOptions.PropertyNamingPolicy = null;
		});
		var app = builder.Build ();
		app.UseWebSockets ();
		var api = app.MapGroup ("/v0");
		api.MapPost ("/register/", (RegisterEdit edit) => {
			if (accounts.Any (a => a.Email == edit.Email))
				return Results.Conflict ();
			var account = new Account { Email = edit.Email, Password = edit.Password, Token = Guid.NewGuid ().ToString ("N"),
				Info = new PlayerInfo { Id = Guid.NewGuid ().ToString ("N"), Name = edit.Name, Money = 1000 } };
			accounts.Add (account);
			NewCode (account);
			return Results.Ok (new LoginResponseInfo { RESTToken = account.Token });
		});
		api.MapPost ("/auth/", (LoginEdit edit) => accounts.FirstOrDefault (a => a.Email == edit.Email && a.Password == edit.Password) is Account account
			? Results.Ok (new LoginResponseInfo { RESTToken = account.Token }) : Results.Unauthorized ());
		api.MapGet ("/getMyInfo/{token?}", (string token) => Player (token, a => Results.Ok (a.Info)));
		api.MapPost ("/auth/confirmAuth/{token}", (string token, ConfirmEdit edit) =>
			Player (token, a => a.Code == edit.SecretCode ? Results.Ok () : Results.StatusCode (403)));
		api.MapGet ("/resendCode/{token}", (string token) => Player (token, NewCode));
		api.MapGet ("/claimChips/{token}", (string token) => Player (token, a => {
			a.Info.Money += 500;
			return Results.Ok (a.Info);
		}));
		api.MapPost ("/GoogleBuy/{token}", (string token, ProductConfirmEdit edit) => Player (token, a => {
			if (!Paid)
				return Results.StatusCode (402);
			a.Info.Money += 10000;
			return Results.Ok (new ProductConfirmInfo { PlayerInfo = a.Info, ProductId = edit.ProductID });
		}));
		api.MapGet ("/enterRoom/{token}", (HttpRequest request, string token) => new EnterRoomResponseInfo {
			Server = "ws://" + request.Host + "/v0/ws/" + token,
			Settings = new RoomSettingsInfo { SmallBlind = 5, BigBlind = 10 }
		});
		api.Map ("/ws/{token}", async (HttpContext context, string token) => {
			var account = Find (token);
			if (account == null || !context.WebSockets.IsWebSocketRequest) {
				context.Response.StatusCode = 401;
				return;
			}
			var seat = new Seat (account, await context.WebSockets.AcceptWebSocketAsync ());
			Change (() => seats.Add (seat));
			var buffer = new byte[1024];
			try {
				for (var command = ""; command != "leave";) {
					var result = await seat.Socket.ReceiveAsync (buffer, default);
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					command = Encoding.UTF8.GetString (buffer, 0, result.Count);
					Change (() => Apply (seat, command));
				}
				await seat.Socket.CloseOutputAsync (WebSocketCloseStatus.NormalClosure, "left", default);
			} catch (WebSocketException) {
			}
			Change (() => seats.Remove (seat));
		});
		app.Start ();
		return app;
	}

	static Account Find (string token)
	{
		return accounts.FirstOrDefault (a => a.Token == token);
	}

	static IResult Player (string token, Func<Account, IResult> answer)
	{
		return Find (token) is Account account ? answer (account) : Results.Unauthorized ();
	}

	static IResult NewCode (Account account)
	{
		account.Code = Random.Shared.Next (100000, 1000000).ToString ();
		Console.WriteLine ("Code for {0}: {1} (token {2})", account.Email, account.Code, account.Token);
		return Results.Text ("Code sent");
	}

	static void Apply (Seat seat, string command)
	{
		var amount = 0;
		if (command == "allin")
			amount = seat.Player.Info.Money;
		else if (command.StartsWith ("raise "))
			int.TryParse (command.Substring (6), out amount);
		seat.Player.Info.Money -= amount;
		seat.Bid += amount;
		status = command;
	}

	static void Change (Action change)
	{
		lock (seats) {
			change ();
			var state = new RoomStateInfo { Status = status, Players = seats.Select (s => new RoomPlayerInfo {
				Id = s.Player.Info.Id, Name = s.Player.Info.Name, Money = s.Player.Info.Money, CurrentBid = s.Bid }).ToList () };
			var message = Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (new RoomEventInfo { Seq = ++seq, RoomState = state }));
			foreach (var s in seats)
				try {
					s.Socket.SendAsync (message, WebSocketMessageType.Text, true, default).Wait ();
				} catch (Exception) {
				}
		}
	}
}
