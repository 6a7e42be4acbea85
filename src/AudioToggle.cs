/*
 * Mutes or unmutes all audio through AudioListener.volume, shows the matching label and stores the
 * choice in Globals.SaveGame.Mute. Awake restores the saved choice.
 */
using TMPro;
using UnityEngine;
public class AudioToggle : MonoBehaviour {
    const string OffString = "Audio Off";
    const string OnString = "Audio On";
    public TextMeshProUGUI Text;
    bool _state;

    void Awake() {
        SetState(Globals.SaveGame.Mute);
    }

    void SetState(bool state) {
        _state = state;
        // A true state means muted: volume 0 and the Off label.
        AudioListener.volume = _state ? 0 : 1;
        Text.text = _state ? OffString : OnString;
        Globals.SaveGame.Mute = _state;
    }

    public void Toggle() {
        SetState(!_state);
    }
}
