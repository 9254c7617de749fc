/*
 * Sets a black sprite's alpha each frame, moving it at fadeSpeed per second toward 0 after FadeIn
 * or toward 1 after FadeOut; it stays opaque until either is called.
 */
using UnityEngine;


public class FadeToBlack : MonoBehaviour {


	public SpriteRenderer sprite;

	public float fadeSpeed = 1.0f;

	float fadeDir = 0;
	float opacity = 1;




	// Update is called once per frame
	void Update () {

		opacity += Time.deltaTime * fadeDir;

		opacity = Mathf.Clamp(opacity, 0, 1);

		sprite.color = new Color(0,0,0, opacity);
	}

	void FadeIn() {

		fadeDir = -fadeSpeed;

	}

	void FadeOut() {

		fadeDir = fadeSpeed;

	}

}
