using System.Collections.Generic;
using UnityEngine;

namespace App
{
    /// <summary>
    /// Routes the device back button (Escape in Unity, Android's back key) to one handler: the
    /// latest subscribed one whose owner is alive and active in the hierarchy. Handlers of
    /// destroyed owners are dropped.
    /// </summary>
    public class DeviceBackButtonEventManager : MonoBehaviour
    {
        public delegate void OnBackButtonDelegate();

        private class Subscription
        {
            public GameObject owner;
            public OnBackButtonDelegate handler;
        }

        private static List<Subscription> _subscriptions = new List<Subscription>();
        private static DeviceBackButtonEventManager _instance;

        public static void Subscribe(GameObject owner, OnBackButtonDelegate handler)
        {
            // The key is read each frame by a hidden object kept across scene loads, made on
            // the first subscription (and again if it was destroyed).
            if (_instance == null)
            {
                GameObject go = new GameObject("DeviceBackButtonEventManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DeviceBackButtonEventManager>();
            }

            Subscription subscription = new Subscription();
            subscription.owner = owner;
            subscription.handler = handler;
            _subscriptions.Add(subscription);
        }

        void Update()
        {
            _subscriptions.RemoveAll(s => s.owner == null);

            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                return;
            }

            for (int i = _subscriptions.Count - 1; i >= 0; i--)
            {
                if (_subscriptions[i].owner.activeInHierarchy)
                {
                    _subscriptions[i].handler();
                    return;
                }
            }
        }
    }
}
