/// <summary>
/// Two raise states, numbered implicitly: Show is 0 and Hide is 1.
/// </summary>
public enum PipboyRaiseState
{
	Show,
	Hide
}
