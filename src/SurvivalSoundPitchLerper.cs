/*
 * Raises the audio pitch as the survival drop delay shrinks, mapping MaxDelay to Min and MinDelay
 * to Max whenever the spawner calls DoUpdate; Reset restores pitch 1.
 */
using UnityEngine;

public class SurvivalSoundPitchLerper : MonoBehaviour
{
    public SurvivalBlockSpawner Spawner;

    public AudioSource AudioSource;
    public float Min;
    public float Max;

    public void DoUpdate()
    {
        float lerp = (1f - (Spawner.CurrentDelay - Spawner.MinDelay) / (Spawner.MaxDelay - Spawner.MinDelay));
        AudioSource.pitch = Mathf.Lerp(Min, Max, lerp);
    }

    public void Reset()
    {
        AudioSource.pitch = 1f;
    }
}
