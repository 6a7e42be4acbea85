/*
 * Each time the object is enabled, its CanvasGroup fades from transparent to opaque over Duration
 * and accepts input only once the fade completes.
 */
using DG.Tweening;
using UnityEngine;
public class FadeInForInteraction : MonoBehaviour {
    public float Duration;
    CanvasGroup _group;
    void Awake() {
        _group = GetComponent<CanvasGroup>();
    }
    void OnEnable() {
        _group.alpha = 0f;
        _group.interactable = false;
        DOTween.To(() => _group.alpha, a => _group.alpha = a, 1f, Duration)
            .OnComplete(() => _group.interactable = true);
    }
}
