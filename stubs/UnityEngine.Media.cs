// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener), its UI Image and event
// interfaces, and TextMeshPro's text component. Sounds that would be heard go to EngineLoop.Output.
using UnityEngine;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}

	/// <summary>
	/// Play keeps isPlaying true until Stop or until the clip's length has passed in real time.
	/// </summary>
	public class AudioSource : Behaviour
	{
		float _playingUntil = -1f;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool playOnAwake;

		public bool isPlaying => Time.realtimeSinceStartup < _playingUntil;

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}

		public void Play()
		{
			_playingUntil = Time.realtimeSinceStartup + clip.length;
			Heard(clip);
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			Heard(oneShot);
		}

		public void Stop()
		{
			_playingUntil = -1f;
		}

		void Heard(AudioClip played)
		{
			if (AudioListener.volume > 0f && volume > 0f)
				EngineLoop.Output.Add("sound " + played.name);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : Behaviour
	{
		public string text { get; set; }
	}
}
