/*
 * Keeps its GameObject alive across scene loads, starting at Start.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class DontDestroyMe : MonoBehaviour
    {
        protected virtual void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
