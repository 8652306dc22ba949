/// <summary>
/// Two notification kinds, numbered implicitly: MainInfo is 0 and Message is 1.
/// </summary>
public enum NotificationType
{
	MainInfo,
	Message
}
