/*
 * Sets a full-screen resolution scaled by the saved "Resolution Scale" percentage, so 1920×1080 at
 * 75 gives 1440×810.
 */
using UnityEngine;

public class ScreenResolutionManager : MonoBehaviour
{
    private void Start()
    {
        Vector2 resolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        float percentage = PlayerPrefs.GetFloat("Resolution Scale") / 100;
        Screen.SetResolution((int)(resolution.x * percentage), (int)(resolution.y * percentage), true);
    }
}
