namespace Lib.UnityUtils
{
    /// <summary>
    /// Easing curves. Ease returns a function of (start, distance, elapsedTime, duration) that
    /// gives the value at elapsedTime; past the duration it stays at start + distance.
    /// </summary>
    public static class Interpolate
    {
        public delegate float Function(float start, float distance, float elapsedTime, float duration);

        public enum EaseType
        {
            EaseOutQuint,
            EaseInOutQuint
        }

        public static Function Ease(EaseType type)
        {
            switch (type)
            {
                case EaseType.EaseInOutQuint:
                    return EaseInOutQuint;
                default:
                    return EaseOutQuint;
            }
        }

        /// <summary>
        /// Fast at the start, slowing to a stop: start + distance * (1 + (t - 1)^5), t = elapsed / duration.
        /// </summary>
        private static float EaseOutQuint(float start, float distance, float elapsedTime, float duration)
        {
            float t = elapsedTime > duration ? 1f : elapsedTime / duration;
            t -= 1f;
            return distance * (t * t * t * t * t + 1f) + start;
        }

        /// <summary>
        /// Slow at both ends: the first half is 16 t^5, the second half mirrors it.
        /// </summary>
        private static float EaseInOutQuint(float start, float distance, float elapsedTime, float duration)
        {
            float t = elapsedTime > duration ? 2f : elapsedTime / (duration / 2f);
            if (t < 1f)
            {
                return distance / 2f * t * t * t * t * t + start;
            }
            t -= 2f;
            return distance / 2f * (t * t * t * t * t + 2f) + start;
        }
    }
}
