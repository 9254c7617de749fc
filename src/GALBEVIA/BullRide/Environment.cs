/*
 * Sets up the bull-ride environment. In Awake, if CreateFrameworkObject returns true, this object
 * destroys itself and the "Bull Ride" screen is requested; otherwise scene setup proceeds. Start
 * loads an environment prefab named after the match's eventID, falls back to "state_fair", and
 * parents it here unless a child already exists.
 */
using UnityEngine;
using System;
using App;

namespace GALBEVIA.BullRide {
public class Environment : SceneScript {

    private GameObject env;

    public override void Awake() {
        if (Framework.CreateFrameworkObject()) {
            Destroy(gameObject);
            SceneManager.Screen("Bull Ride", null, null, null);
        }
        else {
            base.Awake();
        }
    }

    private void Start() {
        if (transform.childCount > 0) {
            return;
        }

        MatchHandler match = GameObject.Find("MatchHandler").GetComponent<MatchHandler>();

        GameObject prefab = Resources.Load<GameObject>("Environments/" + match.eventID);
        if (prefab == null)
            prefab = Resources.Load<GameObject>("Environments/state_fair");

        env = (GameObject)Instantiate(prefab);
        env.transform.parent = transform;
    }

    private void Update() {
    }
}


/// <summary>
/// String constants for event ids.
/// </summary>
public sealed class EventID {
    public const string ROCK_BAR = "rock_bar";
    public const string RED_CLIFFS_RANCH = "red_cliffs_ranch";
    public const string BIG_SKY = "big_sky";
    public const string IRON_COWBOY = "iron_cowboy";
    public const string FLINT_WORLD = "flint_world";
    public const string BRAZIL = "brazil";
    public const string WORLD_FINALS = "world_finals";
}


}
