/*
 * Holds on-screen control state as flags that UI button callbacks set and other scripts read.
 * Update keeps paused in step with GameManager, hides the crosshair while aiming and cancels
 * aiming during a reload. The press methods keep the flags consistent: firing cancels running, and
 * running is refused while aiming, firing or crouching.
 */
using UnityEngine;

public class ControlManager : MonoBehaviour {

    public bool actionPressed;
    public bool runPressed;
    public bool jumpPressed;
    public bool crouching;
    public bool aiming;
    public bool paused;

    public RectTransform joystick;
    [HideInInspector]
    public Vector2 input;

    GameManager manager;
    Player player;


    void Start() {
        if(GetComponent<GameManager>()) {
            manager = GetComponent<GameManager>();
        }
    }


    void Update() {
        // The local player may spawn after Start, so it is looked up each frame until it is found.
        if (manager != null && player == null && manager.localPlayer != null) {
            player = manager.localPlayer.GetComponent<Player>();
        }

        if (manager != null) {
            paused = manager.paused;
        }

        if(GetComponent<GameManager>()) {
            if(aiming) {
                manager.HideCrosshair();
            } else {
                manager.ShowCrosshair();
            }
        }

        if(player != null && player.currentWeapon != null) {
            if(player.currentWeapon.reloading) {
                aiming = false;
            }
        }
    }


    /// <summary>
    /// Clears the momentary inputs and aiming, but leaves crouching and paused as they are.
    /// </summary>
    public void Reset() {
        actionPressed = false;
        runPressed = false;
        jumpPressed = false;
        aiming = false;
    }

    public void ActionPress() {
        // Fire and jump are ignored while the HUD layout is being edited, so dragging buttons does
        // not trigger them.
        if(!manager.hudCustomization) {
            actionPressed = true;
            runPressed = false;
        }
    }
    public void ActionRelease() {
        actionPressed = false;
    }

    public void RunPress() {
        if(!aiming && !actionPressed && !crouching) {
            runPressed = true;
        }
    }
    public void RunRelease() {
        runPressed = false;
    }

    public void JumpPress() {
        if(!manager.hudCustomization) {
            jumpPressed = true;
        }
    }
    public void JumpRelease() {
        jumpPressed = false;
    }

    public void Aim() {
        // Aiming toggles only while a weapon is held, and turning it on cancels running.
        if (manager.localPlayer.GetComponent<Player>().currentWeapon != null) {
            if (aiming) {
                aiming = false;
            } else {
                aiming = true;

                if (runPressed) {
                    runPressed = false;
                }
            }
        }
    }

    public void Crouch() {
        if (crouching) {
            crouching = false;
        } else {
            crouching = true;
        }
    }

    public void Reload() {
        // A reload starts only when a weapon is held, its magazine is below magazineSize, reserve
        // ammo is above 0 and the weapon is neither reloading nor shooting.
        if(player.currentWeapon != null && player.currentWeapon.currentMagazine < player.currentWeapon.magazineSize && player.currentWeapon.totalBullets > 0 && !player.currentWeapon.reloading && !player.currentWeapon.shooting) {
            // The coroutine is started by name on the weapon itself, so it runs on that weapon's
            // component.
            player.currentWeapon.StartCoroutine("Reload");
        }
    }
    
    public void Pickup() {
        player.playerCamera.GetComponent<Pickup>().PickupItem();
    }

    public void SwitchWeapons() {
        // The weapons manager is expected on the first child of the player's camera.
        player.playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().SwitchWeapons();
    }

    public void Medkit() {
        // Nothing happens when the player has no medkits left.
        if(player.medkitCount > 0) {
            player.Medkit(20);
        }
    }
}
