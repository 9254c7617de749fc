using UnityEngine;

/// <summary>
/// Forwards the spur-window animation events to the Rider object by message name.
/// </summary>
public class BullAnimEvents : MonoBehaviour {

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    void OpenSpurringWindow() {
        GameObject.Find("Rider").SendMessage("OpenSpurringWindow");
    }

    void CloseSpurringWindow() {
        GameObject.Find("Rider").SendMessage("CloseSpurringWindow");
    }
}
