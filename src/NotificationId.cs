/// <summary>
/// Message ids of the game's flow, posted through MessageKit. They share one map with MessageType.
/// </summary>
public static class NotificationId
{
	public const int GameOver = 0;
	public const int ClearBoard = 1;
	public const int StartGame = 4;
	public const int GameLoaded = 6;
}
