/*
 * Declares the SaveData subclasses that carry each mode's extra fields, and Shape, a group of
 * blocks with a removal time. Cancel calls Close with no arguments on each block.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SurvivalSaveData : SaveData
{
	public float TimeElapsed;
	public float NextBlock;
}

[System.Serializable]
public class ClassicSaveData : SaveData
{
	public int TotalToSpawn;
}

[System.Serializable]
public class TimeAttackSaveData : SaveData
{
	public float RemainingTime;
	public float TimeElapsed;
}

[System.Serializable]
public class EndlessSaveData : SaveData
{
}

public class Shape
{
    public List<Block> Blocks;
    /// <summary>
    /// Stays 0 when the one-argument constructor is used.
    /// </summary>
    public float RemovalTime;

    public Shape(List<Block> blocks)
    {
        Blocks = blocks;
    }

    public Shape(List<Block> blocks, float removalTime)
    {
        Blocks = blocks;
        RemovalTime = removalTime;
    }

    public void Cancel()
    {
        foreach (var block in Blocks)
            block.Close();
    }
}
