using UnityEngine;

namespace App
{
    /// <summary>
    /// Screen shown while the next scene loads: a copy of the chosen bull and its name, or
    /// nothing but the screen when no bull is given.
    /// </summary>
    public class LoadingScreen : MonoBehaviour
    {
        public TextMesh bullNameText;

        private GameObject _bull;

        public void DisplayLoadingScreen(GameObject bull = null, string bullName = null)
        {
            RemoveBull();
            // The copy lives under the loading screen, so it stays while the screen that owned
            // the original closes.
            if (bull != null)
            {
                _bull = (GameObject)Instantiate(bull);
                _bull.name = "Bull";
                _bull.transform.parent = transform;
                _bull.transform.localPosition = Vector3.zero;
            }
            bullNameText.text = bullName != null ? bullName : string.Empty;
            gameObject.SetActive(true);
        }

        public bool IsLoadingScreenActive()
        {
            return gameObject.activeSelf;
        }

        public void HideLoadingScreen()
        {
            gameObject.SetActive(false);
            RemoveBull();
        }

        private void RemoveBull()
        {
            if (_bull != null)
            {
                Destroy(_bull);
                _bull = null;
            }
        }
    }
}
