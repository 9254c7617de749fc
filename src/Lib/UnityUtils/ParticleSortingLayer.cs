/*
 * At Start, applies the configured sorting layer name and order to the particle system's renderer,
 * then removes this component so the work runs once.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSortingLayer : MonoBehaviour
    {
        public string sortingLayerName;
        public int sortingLayerOrder;

        void Start()
        {
            particleSystem.renderer.sortingLayerName = sortingLayerName;
            particleSystem.renderer.sortingOrder = sortingLayerOrder;
            
            //Don't Repeat something this Stupid
            Destroy(this);
        }
    }
}
