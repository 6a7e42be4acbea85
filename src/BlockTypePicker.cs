/*
 * Picks a random BlockData using the weights in Data. The picker is built in Awake, so calls must
 * come after it.
 */
using System;
using UnityEngine;
public class BlockTypePicker : MonoBehaviour {
    [Serializable]
    public class WeightedBlockData : WeightedData<BlockData> { }
    public WeightedBlockData[] Data;
    WeightedPicker<BlockData> _picker;
    protected virtual void Awake() {
        _picker = new WeightedPicker<BlockData>(Data);
    }
    public BlockData GetRandomWeightedData() {
        return _picker.GetRandomWeightedData().Data;
    }
}
