/*
 * Moves the reticle texture offset and tints its material each frame. While a weapon is held and
 * aiming, the offset shifts with input scaled by factor and the color fades toward white;
 * otherwise the offset returns to the default and the color fades toward black. The color eases at
 * twice the damping rate of the offset.
 */
using UnityEngine;

public class Reticle : MonoBehaviour
{
    public Vector2 input;
    public Material reticleMaterial;
    public float defaultOffset;
    public Vector2 offsetLimit;
    public float factor;
    public float damping;

    private Vector2 targetOffset;
    private GameManager manager;
    private ControlManager control;

    private void Start()
    {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
    }

    private void Update()
    {
        Weapon weapon = manager.localPlayer.GetComponent<Player>().currentWeapon;

        if (weapon != null)
        {
            if (control.aiming)
            {
                // Example: defaultOffset 0.5, input (1, 0.5) and factor 0.1 give (0.4, 0.55)
                // before clamping.
                targetOffset = new Vector2(defaultOffset - input.x * factor, defaultOffset + input.y * factor);
                reticleMaterial.SetColor("_Color", Color.Lerp(reticleMaterial.GetColor("_Color"), Color.white, Time.deltaTime * (damping * 2)));
            }
            else
            {
                targetOffset = new Vector2(defaultOffset, defaultOffset);
                reticleMaterial.SetColor("_Color", Color.Lerp(reticleMaterial.GetColor("_Color"), Color.black, Time.deltaTime * (damping * 2)));
            }
        }

        // offsetLimit.x is the lower and offsetLimit.y the upper bound for both axes; with no
        // weapon the last target is kept.
        targetOffset.x = Mathf.Clamp(targetOffset.x, offsetLimit.x, offsetLimit.y);
        targetOffset.y = Mathf.Clamp(targetOffset.y, offsetLimit.x, offsetLimit.y);
        reticleMaterial.SetTextureOffset("_Reticle", Vector2.Lerp(reticleMaterial.GetTextureOffset("_Reticle"), targetOffset, Time.deltaTime * damping));
    }
}
