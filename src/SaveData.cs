/// <summary>
/// Saved state for one mode: the board blocks, the current and best score, and IsInvalid, which
/// marks the board as not resumable.
/// </summary>
[System.Serializable]
public class SaveData
{
	public bool IsInvalid;
	public SerializedBlock[] Blocks;
	public float Score;
	public float BestScore;
}
