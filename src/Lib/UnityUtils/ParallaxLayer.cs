/*
 * Offsets its object by a fraction of how far the main camera has moved since Start. A speed of 1
 * keeps the object fixed in the world, and a speed of 0 moves it fully with the camera.
 */
using UnityEngine;

namespace Lib.UnityUtils
{
    public class ParallaxLayer : MonoBehaviour
    {
        public float horizontalSpeed = 1.0f;
        public float verticalSpeed = 1.0f;

        private Vector3 objectOrigin;
        private Vector3 cameraOrigin;

        void Start()
        {
            objectOrigin = transform.position;
            cameraOrigin = Camera.main.transform.position;
        }

        void LateUpdate()
        {
            Vector3 deltaCamera = Camera.main.transform.position - cameraOrigin;
            Vector3 newPosition = new Vector3();
            // For example, if the camera moves 10 to the right with a speed of 0.5, the object
            // shifts 5.
            newPosition.x = objectOrigin.x + deltaCamera.x * (1 - horizontalSpeed);
            newPosition.y = objectOrigin.y + deltaCamera.y * (1 - verticalSpeed);
            newPosition.z = transform.position.z;
            transform.position = newPosition;
        }
    }
}
