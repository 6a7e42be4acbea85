/*
 * Starts at a random entry of Rotations, which must not be empty. Every Delay seconds of unscaled
 * time it steps backwards to the previous entry, wrapping from the first to the last.
 */
using UnityEngine;

public class RotateCycle : MonoBehaviour
{
	public float[] Rotations;
	public float Delay;

	private float _next;
	private int _current;

	void Start()
	{
		_next = Time.realtimeSinceStartup + Delay;
		_current = Random.Range(0, Rotations.Length);
		transform.rotation = Quaternion.Euler(0, 0, Rotations[_current]);
	}

	void Update()
	{
		if (Time.realtimeSinceStartup > _next)
		{
			// With three entries, starting at 1, the index runs 1, 0, 2, 1.
			if (_current == 0)
				_current = Rotations.Length - 1;
			else
				_current--;
            transform.rotation = Quaternion.Euler(0, 0, Rotations[_current]);
			_next = Time.realtimeSinceStartup + Delay;
		}
	}
}
