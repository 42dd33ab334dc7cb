using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : ClientTest
{
	class Room
	{
		public RoomSettingsInfo settings;
		public bool connected, needToLogIn;
		public string lost;
		public readonly List<RoomEventInfo> events = new List<RoomEventInfo> ();

		public RoomPlayerInfo Seat (ServerConnect player)
		{
			// Throws if no event has arrived, which is why Seated checks the count first; gives
			// null once the player's seat is gone.
			return events.Last ().RoomState.Players.FirstOrDefault (seat => seat.Id == player.CurrentPlayerInfo.Id);
		}
	}

	static Room Enter (ServerConnect player)
	{
		var room = new Room ();
		player.EnterRoom (room.events.Add, settings => room.settings = settings, () => room.connected = true, error => room.lost = error, () => room.needToLogIn = true);
		return room;
	}

	Room Seated (ServerConnect player)
	{
		Register (player);
		var room = Enter (player);
		RunUntil (() => room.events.Count > 0 && room.Seat (player) != null);
		return room;
	}

	[Fact]
	public void EnterAsksToLogInWithoutATokenAndWaitsToRetryAnUnreachableServer ()
	{
		connect.LogOut ();
		// No frame runs before this check, so without a token the log-in callback must fire during
		// the call itself.
		Assert.True (Enter (connect).needToLogIn);
		Register (connect);
		PlayerPrefs.SetString ("ApiUrl", "http://127.0.0.1:1/v0");
		var end = DateTime.Now.AddSeconds (0.5);
		Enter (connect);
		RunUntil (() => DateTime.Now > end);
		// Port 1 refuses connections; one "request error" in half a second (two parts after Split)
		// shows the client did not retry at once.
		Assert.Equal (2, Log.Split ("request error").Length);
	}

	[Fact]
	public void EnterSeatsThePlayerUntilTheServerClosesTheSocket ()
	{
		var room = Seated (connect);
		Assert.NotNull (room.settings);
		Assert.True (room.connected);
		connect.SendLeaveCommand ();
		RunUntil (() => room.lost != null);
	}

	[Fact]
	public void CommandsReachTheServerAndComeBack ()
	{
		var room = Seated (connect);
		var money = room.Seat (connect).Money;
		Action<Action, string> send = (command, status) => {
			// The count is taken first so an older event with the same status cannot end the wait.
			var count = room.events.Count;
			command ();
			RunUntil (() => room.events.Count > count && room.events.Last ().RoomState.Status == status);
		};
		send (connect.SendCheckCommand, "check");
		send (() => connect.SendRiseCommand (10), "raise 10");
		Assert.Equal (10, room.Seat (connect).CurrentBid);
		Assert.Equal (money - 10, room.Seat (connect).Money);
		send (connect.SendPassCommand, "pass");
		send (connect.SendAllInCommand, "allin");
		// allin adds all remaining money to the bid: 10 from the raise plus money - 10 gives a bid
		// of money, leaving 0.
		Assert.Equal (money, room.Seat (connect).CurrentBid);
		Assert.Equal (0, room.Seat (connect).Money);
	}

	[Fact]
	public void LeaveAndDestroyFreeTheSeat ()
	{
		var players = new[] { connect, Add<ServerConnect> (), Add<ServerConnect> () };
		var rooms = players.Select (Seated).ToArray ();
		players [0].LeaveRoom ();
		RunUntil (() => rooms [2].Seat (players [0]) == null);
		UnityEngine.Object.Destroy (players [1]);
		RunUntil (() => rooms [2].Seat (players [1]) == null);
		Assert.Null (rooms [0].lost);
		Assert.Null (rooms [1].lost);
	}

	[Fact]
	public void EchoTestAndTransportLogWhatTheRoomSends ()
	{
		Register (connect);
		var token = PlayerPrefs.GetString ("RestToken", "");
		Add<EchoTest> ().url = "ws://127.0.0.1:8889/v0/ws/" + token;
		RunUntil (() => Log.Contains ("Received: {\"EventType\""));
		Add<UnityTransportLayer> ().url = "ws://127.0.0.1/v0/ws/" + token;
		RunUntil (() => Log.Contains ("\n{\"EventType\""));
	}
}
