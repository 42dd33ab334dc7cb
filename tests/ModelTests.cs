/*
 * Checks client model types without the server. Cancelling the source must reach its token, while
 * None never reports cancellation. The empty room must have six seats, each in state empty.
 */
using System;
using Xunit;

public class ModelTests
{
	[Fact]
	public void CancelReachesTheTokenAndNoneIsNeverCancelled ()
	{
		var source = new CancellationTokenSource ();
		var token = source.Token;
		token.ThrowIfCancellationRequested ();
		source.Cancel ();
		Assert.True (token.IsCancellationRequested);
		Assert.Throws<OperationCanceledException> (() => token.ThrowIfCancellationRequested ());
		Assert.False (CancellationToken.None.IsCancellationRequested);
		CancellationToken.None.ThrowIfCancellationRequested ();
	}

	[Fact]
	public void EmptyRoomHasSixEmptySeats ()
	{
		var room = RoomStateInfo.Empty;
		Assert.Equal (6, room.Players.Count);
		Assert.All (room.Players, player => Assert.Equal (PlayerState.empty, player.State));
	}
}
