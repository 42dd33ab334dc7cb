/// <summary>
/// Event type enumeration declared with no named members.
/// </summary>
public enum EventTypeE
{
}
