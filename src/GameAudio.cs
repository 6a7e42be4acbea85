/*
 * Keeps a fixed ring of AudioSource copies so clips can overlap. Play takes the next source in
 * turn. It relies on Awake having filled the static pool.
 */
using UnityEngine;

public class GameAudio : MonoBehaviour
{
	private const float Volume = 0.05f;
	public AudioSource AudioGib;
	public int PoolMaxSize;

	private static AudioSource[] _cache;
	private static int _next;

	private void Awake()
	{
		_cache = new AudioSource[PoolMaxSize];
		for (var i = 0; i < PoolMaxSize; i++)
		{
			var obj = Instantiate(AudioGib);
			obj.volume = Volume;
			obj.transform.SetParent(transform);
			_cache[i] = obj;
		}
	}

	public static void Play(AudioClip clip, float pitch)
	{
		var entry = _cache[_next];
		entry.pitch = pitch;
		entry.PlayOneShot(clip);
		// Wraps the index. With PoolMaxSize 3, _next runs 0, 1, 2, 0.
		if (_next == _cache.Length - 1)
			_next = 0;
		else
			_next++;
	}
}
