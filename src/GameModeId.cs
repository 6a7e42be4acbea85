/// <summary>
/// The four game modes; Scene casts indices 0 to 3 to these values, in this order.
/// </summary>
public enum GameModeId
{
	Classic,
	Survival,
	TimeAttack,
	Endless
}
