/*
 * Quartic ease-out 1-(t-1)^4: 0 gives 0, 0.5 gives 0.9375, 1 gives 1.
 */
using UnityEngine;

public class EaseUtil
{
    public static float GetPercent(float normalizedTime)
    {
        return -(Mathf.Pow(normalizedTime - 1, 4) - 1);
    }
}
