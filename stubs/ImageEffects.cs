// Stand-in for the Standard Assets image effects (UnityStandardAssets.ImageEffects), effects of a
// renderer that is not rebuilt here: plain behaviours that are only switched on and off.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour { }

    public class VignetteAndChromaticAberration : MonoBehaviour { }
}
