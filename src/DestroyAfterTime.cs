/*
 * Schedules its game object's destruction after time seconds, then removes this component.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {
    public float time = 1.0f;

    void Start() {
        Destroy(gameObject, time);
        Destroy(this);
    }
}
