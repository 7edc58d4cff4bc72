/*
 * Applies saved graphics settings to the death camera. The far clip plane comes from Rendering
 * Distance, and bloom and vignette are on only when Graphics Quality is exactly 5.
 */
using UnityEngine;

public class DeathCamera : MonoBehaviour {

    void Start() {
        GetComponent<Camera>().farClipPlane = PlayerPrefs.GetFloat("Rendering Distance");

        if (PlayerPrefs.GetFloat("Graphics Quality") == 5f) {
            GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = true;
            GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().enabled = true;
        }
        else {
            GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
            GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().enabled = false;
        }
    }
}
