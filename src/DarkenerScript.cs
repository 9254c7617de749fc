using UnityEngine;


/// <summary>
/// Fades its sprite from clear to black over one second, then stays black.
/// </summary>
public class DarkenerScript : MonoBehaviour {

	float fade;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		fade += Time.deltaTime;
		fade = Mathf.Clamp(fade, 0, 1);

		GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, fade);

	}
}
