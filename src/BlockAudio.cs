/*
 * Plays a clip for block messages 7, 9 and 8 and for BlockRemoving. Each call passes
 * GameAudio.Play a random factor between 0.9 and 1.1. The observers are added in Awake and never
 * removed.
 */
using Prime31.MessageKit;
using UnityEngine;
public class BlockAudio : MonoBehaviour {
    const float RndMin = 0.9f;
    const float RndMax = 1.1f;
    public AudioClip ClosedSound;

    public AudioClip ImpactSound;
    public AudioClip RemoveSound;
    public AudioClip RotatedSound;

    void Awake() {
        MessageKit<Block>.AddObserver(7, b => Play(ClosedSound));
        MessageKit<Block>.AddObserver(9, b => Play(ImpactSound));
        MessageKit<Block>.AddObserver(8, b => Play(RotatedSound));
        MessageKit<Block>.AddObserver(MessageType.BlockRemoving, b => Play(RemoveSound));
    }

    void Play(AudioClip clip) {
        GameAudio.Play(clip, Random.Range(RndMin, RndMax));
    }
}
