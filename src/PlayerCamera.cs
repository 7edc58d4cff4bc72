/*
 * Stores the field of view to use, preferring a nonzero scope value over the base one.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    public float fov;

    public void SetFov(float fov, float scopeFov)
    {
        if (scopeFov != 0)
        {
            this.fov = scopeFov;
        }
        else
        {
            this.fov = fov;
        }
    }
}
