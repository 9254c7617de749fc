using UnityEngine;

namespace GALBEVIA.FrontEnd
{
	/// <summary>
	/// A panel over the currency bar (alert box, coin store, cash store). The bar shows it and
	/// listens to OnCloseEvent to undim the screen.
	/// </summary>
	public class StorePanel : MonoBehaviour
	{
		public delegate void OnCloseDelegate();
		public event OnCloseDelegate OnCloseEvent;

		/// <summary>
		/// Called once the panel is shown; the device back button then closes it.
		/// </summary>
		public void OpenStore()
		{
			App.DeviceBackButtonEventManager.Subscribe(gameObject, ClosePanel);
		}

		public void ClosePanel()
		{
			gameObject.SetActive(false);

			if(OnCloseEvent != null)
			{
				OnCloseEvent();
			}
		}
	}
}
