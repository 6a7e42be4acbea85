/// <summary>
/// Message ids posted by the spawners' side of MessageKit, on the same map as NotificationId. Both
/// game over kinds end the game through Game.GameOver.
/// </summary>
public static class MessageType
{
	public const int GameOverUnchallenged = NotificationId.GameOver;
	public const int GameOverChallenged = NotificationId.GameOver;
	public const int ShapeRemoved = 5;
	public const int BlockRemoving = 12;
}
