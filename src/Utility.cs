/*
 * Provides angle clamping within the -180 to 180 range and linear remapping between ranges.
 */
using UnityEngine;

public class Utility : MonoBehaviour
{
    public static float Clamp(float angle, float min, float max)
    {
        // Angles and limits are wrapped into that range before clamping. Angle 350 with limits -60
        // and 60 becomes -10 and stays there, while 90 clamps to 60.
        angle = NormalizeAngle(angle);
        if (angle > 180)
        {
            angle -= 360;
        }
        else if (angle < -180)
        {
            angle += 360;
        }

        min = NormalizeAngle(min);
        if (min > 180)
        {
            min -= 360;
        }
        else if (min < -180)
        {
            min += 360;
        }

        max = NormalizeAngle(max);
        if (max > 180)
        {
            max -= 360;
        }
        else if (max < -180)
        {
            max += 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        // Example: 5 mapped from 0..10 to 100..200 gives 150.
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    protected static float NormalizeAngle(float angle)
    {
        // Results lie in 0 to 360 inclusive, so 720 becomes 360 rather than 0.
        while (angle > 360)
            angle -= 360;
        while (angle < 0)
            angle += 360;
        return angle;
    }
}
