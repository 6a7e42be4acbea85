/*
 * Deactivates its GameObject on the first frame its AudioSource is not playing, including before
 * playback starts.
 */
using UnityEngine;

public class InactiveOnAudioFinished : MonoBehaviour
{
	AudioSource _source;
	void Awake()
	{
		_source = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (!_source.isPlaying)
			gameObject.SetActive(false);
	}
}
