/// <summary>
/// One board cell in save data: the block type index (-1 for none) and its rotation step.
/// </summary>
[System.Serializable]
public struct SerializedBlock
{
	public int Type;
	public int Rot;
}
