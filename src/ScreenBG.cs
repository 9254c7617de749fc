/*
 * Fades a sprite overlay's alpha between clear and a cap of 0.73 at a rate set by FadeSpeed.
 * FadeIn and FadeOut set opposite flags, and UpdateFade reads them each frame. A fade-out that
 * reaches zero deactivates the object. A fade-in stops at the cap and leaves the object active.
 */
using UnityEngine;

public class ScreenBG : MonoBehaviour {
    private const float MAX_ALPHA = 0.73f;
    private const float MIN_ALPHA = 0;

    private SpriteRenderer _screen;
    private bool _shouldFadeIn;
    private bool _shouldFadeOut;

    public float FadeSpeed = 0.5f;

    private void Start() {
        _screen = GetComponent<SpriteRenderer>();
        _screen.color = Color.clear;
    }

    private void Update() {
        UpdateFade();
    }

    private void UpdateFade() {
        Color color = _screen.color;
        // FadeSpeed is the time in seconds for a full 0-to-1 alpha sweep. For example, 0.5 gives a
        // rate of 2 alpha per second, so the overlay reaches 0.73 in about 0.37 s.
        float change = 1 / FadeSpeed * Time.deltaTime;
        if (_shouldFadeIn) {
            color.a = Mathf.Clamp(color.a + change, MIN_ALPHA, MAX_ALPHA);
            if (color.a == MAX_ALPHA) {
                _shouldFadeIn = false;
            }
        }
        if (_shouldFadeOut) {
            color.a = Mathf.Clamp(color.a - change, MIN_ALPHA, MAX_ALPHA);
            if (color.a == MIN_ALPHA) {
                _shouldFadeOut = false;
                CompleteFade();
            }
        }
        _screen.color = color;
    }

    public void FadeIn() {
        gameObject.SetActive(true);
        _shouldFadeIn = true;
        _shouldFadeOut = false;
    }

    public void FadeOut(bool animate = true) {
        if (animate) {
            gameObject.SetActive(true);
            _shouldFadeOut = true;
            _shouldFadeIn = false;
        } else {
            // The immediate path hides the object and resets alpha, so the next FadeIn starts from
            // clear.
            gameObject.SetActive(false);
            _screen.color = Color.clear;
        }
    }

    private void CompleteFade() {
        gameObject.SetActive(false);
    }
}
