/*
 * Picks items at random in proportion to integer weights. WeightedPicker keeps a running total of
 * all weights, updated through each entry's WeightChanged event, and draws a number below that
 * total to walk the entries cumulatively. WeightedData clamps its weight to the range 0 to
 * MaxWeight and raises WeightChanged, with the new and old values, only when the stored weight
 * actually changes.
 */
using UnityEngine;
using System;

public class WeightedPicker<T>
{
    /// <summary>
    /// Sum of all entry weights; OnWeightChanged adds each change to it.
    /// </summary>
    private int _max;
    /// <summary>
    /// Never assigned, so it stays 0.
    /// </summary>
    private readonly int _min;

    public WeightedPicker(WeightedData<T>[] data)
    {
        Data = data;
        for (int i = 0; i < Data.Length; i++)
        {
            Data[i].WeightChanged += OnWeightChanged;
            _max += Data[i].Weight;
        }
    }

    public WeightedData<T>[] Data { get; set; }

    private void OnWeightChanged(int newValue, int oldValue)
    {
        _max += newValue - oldValue;
    }

    public WeightedData<T> GetRandomWeightedData()
    {
        // Random.Range with int bounds excludes the upper bound. Example: weights 2, 0, 3 give a
        // total of 5; draws 0 and 1 pick the first entry and draws 2 to 4 the third, while a zero
        // weight is never picked. When every weight is 0, no entry matches and null is returned.
        int rand = UnityEngine.Random.Range(_min, _max);
        int total = 0;
        for(int i = 0; i < Data.Length; i++)
        {
            total += Data[i].Weight;
            if(rand < total)
            {
                return Data[i];
            }
        }
        return null;
    }
}

[Serializable]
public class WeightedData<T>
{
    
    [SerializeField] private int _weight;
    private int _maxWeight;
    public T Data;

    public event Action<int, int> WeightChanged;

    public WeightedData()
    {

    }

    public WeightedData(T data, int weight)
    {
        Data = data;
        this._weight = weight;
        this.MaxWeight = weight;
    }

    public int MaxWeight
    {
        get { return _maxWeight; }
        set
        {
            _maxWeight = value;
            // Lowering the max pulls the weight down through the Weight setter, so WeightChanged
            // fires.
            if (this.MaxWeight < this.Weight)
            {
                this.Weight = this.MaxWeight;
            }
        }
    }

    public int Weight
    {
        get { return _weight; }
        set
        {
            int oldValue = this._weight;
            // Example with MaxWeight 5: setting 8 stores 5, and setting -2 stores 0.
            this._weight = Mathf.Clamp(value, 0, this.MaxWeight);
            if (oldValue != _weight && WeightChanged != null)
            {
                WeightChanged(this._weight, oldValue);
            }
        }
    }

    public void SetMaxAndCurrentWeight(int weight)
    {
        // The max is set first; otherwise the new weight would be clamped to the old max.
        MaxWeight = weight;
        Weight = weight;
    }
}
