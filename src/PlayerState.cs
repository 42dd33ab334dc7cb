/// <summary>
/// Seat state; only empty is declared, and it is the state of unoccupied seats.
/// </summary>
public enum PlayerState
{
	empty
}
