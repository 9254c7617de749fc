using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// The HUD's "Stamina Bar": SetStamina takes the share of stamina left (0 to 1) and scales the
    /// fill's width to it.
    /// </summary>
    public class StaminaBarScript : MonoBehaviour
    {
        public Transform fill;

        public void SetStamina(float stamina)
        {
            Vector3 scale = fill.localScale;
            scale.x = stamina;
            fill.localScale = scale;
        }
    }
}
