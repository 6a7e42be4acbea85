/*
 * Decorative sprite that spins and drifts every frame while a coroutine keeps relocating it. Each
 * cycle picks a random spot in the root canvas's pixel rect plus a random orientation, spin axis,
 * drift direction and fade rate. It then fades in, holds for MinDelay to MaxDelay seconds and
 * fades out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FancyThing : MonoBehaviour {
    public Sprite[] Images;
    public float RotateSpeed;
    public float MoveSpeed;

    public float MinSpeed;
    public float MaxSpeed;
    public float MinDelay;
    public float MaxDelay;
    
    Vector3 _rotDir;
    Vector2 _moveDir;

    RectTransform _trans;

    Image _image;

    Color _color;
    float _speed;
    Canvas _canvas;
    void Awake() {
        _trans = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _image.sprite = Images[Random.Range(0, Images.Length)];
        _color = _image.color;
    }

    void OnEnable() {
        StartCoroutine(Routine());
    }

    void Update() {
        transform.rotation *= Quaternion.Euler(_rotDir * RotateSpeed * Time.deltaTime);
        _trans.anchoredPosition += _moveDir * MoveSpeed * Time.deltaTime;
    }

    IEnumerator Routine() {
        // The root Canvas is looked up after a one-frame wait, and only once per component.
        if (_canvas == null) {
            yield return null;
            _canvas = transform.root.GetComponent<Canvas>();
        }
        while (true) {
            _color.a = 0;
            transform.position = new Vector3(Random.Range(_canvas.pixelRect.xMin, _canvas.pixelRect.xMax), Random.Range(_canvas.pixelRect.yMin, _canvas.pixelRect.yMax));
            transform.rotation = Random.rotation;
            _rotDir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            // Not normalized, so the drift speed goes up to about 1.41 × MoveSpeed.
            _moveDir = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            // Fade rate in alpha per second: 0.5 takes two seconds to fade fully in or out.
            _speed = Random.Range(MinSpeed, MaxSpeed);
            while (_color.a < 1) {
                _color.a = Mathf.MoveTowards(_color.a, 1f, _speed * Time.deltaTime);
                _image.color = _color;
                yield return null;
            }
            yield return new WaitForSeconds(Random.Range(MinDelay, MaxDelay));
            while (_color.a > 0) {
                _color.a = Mathf.MoveTowards(_color.a, 0f, _speed * Time.deltaTime);
                _image.color = _color;
                yield return null;
            }
            yield return null;
        }
    }
}
