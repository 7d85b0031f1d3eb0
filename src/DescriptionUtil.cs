using System.Collections.Generic;

namespace Game
{
    /**
     * A class containing helper methods to help manage descriptions.
     */
    public static class DescriptionUtil
    {
        /**
         * Given a delay float, it creates and adds a Description object to the input descriptions list if the
         * delay falls far enough away from the default speed.
         */
        public static void AddSpeedDescriptionIfNeeded(List<Description> descriptions, float speed)
        {
            // Delays are seconds per attack, so larger values mean slower; each band is tested
            // from its most extreme threshold inward.
            const float SUPER_SLOW_DELAY = 3.50f;
            const float VERY_SLOW_DELAY = 2.50f;
            const float VERY_FAST_DELAY = 0.50f;
            const float SUPER_FAST_DELAY = 0.285f;

            // A speed of 0 gives an infinite delay and lands in "Slowest"; a negative speed gives
            // a negative delay and lands in "Fastest".
            float delay = 1.0f / speed;
            // The small tolerance around 1.0 keeps rounding error near the default speed from
            // producing a label, so exactly default speed adds nothing.
            if (delay > 1.000001f)
            {
                if (delay > SUPER_SLOW_DELAY)
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Slowest"));
                }
                else if (delay > VERY_SLOW_DELAY)
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Very Slow"));
                }
                else
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Slow"));
                }
            }
            else if (delay < 0.999999f)
            {
                // Example: speed 4 gives delay 0.25, below 0.285, so "Fastest"; speed 2.5 gives
                // 0.4, so "Very Fast".
                if (delay < SUPER_FAST_DELAY)
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Fastest"));
                }
                else if (delay < VERY_FAST_DELAY)
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Very Fast"));
                }
                else
                {
                    descriptions.Add(new Description(DescriptionType.ATK_SPD, "Fast"));
                }

            }
        }
    }
}
