/*
 * Turns touch drags on the right half of the screen into camera pitch and body yaw, adds a fading
 * recoil offset on top, and sways the weapons holder with both the drag and the sideways movement
 * input. Start reads the stored player settings and finds the ControlManager, GameManager,
 * Movement and Parachute components this code depends on. Update then handles touches, rescales
 * sensitivity to the current field of view, blends in recoil, clamps pitch and writes the
 * rotations. Other code calls Recoil to kick the view and UpdateReticles to pass a drag vector to
 * the reticles. Only one finger steers the view at a time, tracked in fingerID.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Look : MonoBehaviour {

    public Transform playerCamera;

    public Transform playerWeapons;

    public Reticle[] reticles;

    public float swayAmount;
    public float swaySmooth;

    public float sensitivity;

    /// <summary>
    /// currentRotation is the aim built up from touches, in degrees, with x as pitch and y as yaw.
    /// recoilRotation is an extra offset that fades toward zero, and finalRotation is the rotation
    /// actually applied, which follows the sum of the two.
    /// </summary>
    public Vector2 currentRotation;
    public Vector2 recoilRotation;
    public Vector2 finalRotation;

    private Vector3 cameraRotation;
    private Vector3 playerRotation;
    private Vector3 weaponsTargetRotation;

    private ControlManager control;
    private GameManager manager;
    private Movement movement;
    private Parachute parachute;

    private float defaultFov;
    private float defaultSensitivity;

    /// <summary>
    /// Finger ID of the touch that currently steers the view; -1 means no touch owns it.
    /// </summary>
    private int fingerID = -1;

    private void Start() {

        // Turns the stored slider value into sensitivity: a saved 0.5 gives 4 × 0.5 + 1 = 3. This
        // result is kept as defaultSensitivity at the end of Start.
        sensitivity = 4.0f * PlayerPrefs.GetFloat("Look Sensitivity") + 1.0f;
        playerCamera.GetComponent<Camera>().farClipPlane = PlayerPrefs.GetFloat("Rendering Distance");

        // The two post effects are on only at graphics quality 5; any other value turns both off.
        if (PlayerPrefs.GetFloat("Graphics Quality") == 5.0f) {
            playerCamera.GetComponent<BloomOptimized>().enabled = true;
            playerCamera.GetComponent<VignetteAndChromaticAberration>().enabled = true;
        } else {
            playerCamera.GetComponent<BloomOptimized>().enabled = false;
            playerCamera.GetComponent<VignetteAndChromaticAberration>().enabled = false;
        }

        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        movement = transform.root.GetComponent<Movement>();

        // Kept so that Update can scale sensitivity by the current field of view relative to this
        // starting value.
        defaultFov = playerCamera.GetComponent<Camera>().fieldOfView;
        defaultSensitivity = sensitivity;

        if (GetComponent<Parachute>()) {
            parachute = GetComponent<Parachute>();
        }
    }

    private void Update() {

        if (control != null) {
            if (!control.paused) {
                TouchControl();
            } else {
                weaponsTargetRotation = Vector3.zero;
            }
        }

        // Sensitivity scales linearly with the PlayerCamera fov. With a default of 3 at 60 degrees
        // and a zoomed fov of 30, it becomes 3 / 60 × 30 = 1.5, so the view turns more slowly
        // while zoomed.
        sensitivity = defaultSensitivity / defaultFov * playerCamera.GetComponent<PlayerCamera>().fov;

        // While recoil is larger than 0.01, finalRotation is pulled quickly toward aim plus
        // recoil, and recoil fades at half speed while the player keeps shooting. Below that size
        // the view snaps to currentRotation and recoilRotation is left unchanged.
        if (Vector2.Distance(recoilRotation, Vector2.zero) > 0.01f) {
            finalRotation = Vector2.Lerp(finalRotation, currentRotation + recoilRotation, 100.0f * Time.deltaTime);
            if (!manager.PlayerShooting()) {
                recoilRotation = Vector2.Lerp(recoilRotation, Vector2.zero, 4.0f * Time.deltaTime);
            } else {
                recoilRotation = Vector2.Lerp(recoilRotation, Vector2.zero, 2.0f * Time.deltaTime);
            }
        } else {
            finalRotation = currentRotation;
        }

        // After landing, pitch may range from -90 to 90. Before landing it is held to -10 to 90,
        // and since a negative Euler x tilts the camera up, the view can barely look up during the
        // descent.
        if (parachute.landed) {
            currentRotation.x = Mathf.Clamp(currentRotation.x, -90, 90);
            finalRotation.x = Mathf.Clamp(finalRotation.x, -90, 90);
        } else {
            currentRotation.x = Mathf.Clamp(currentRotation.x, -10, 90);
            finalRotation.x = Mathf.Clamp(finalRotation.x, -10, 90);
        }

        // Pitch goes on the camera and yaw on this object, so the camera tilts without tilting the
        // body.
        playerCamera.transform.localRotation = Quaternion.Euler(finalRotation.x, 0.0f, 0.0f);
        transform.localRotation = Quaternion.Euler(0.0f, finalRotation.y, 0.0f);

        if (!control.paused) {
            // The roll sway leans against the sideways movement input, up to swayAmount × 4
            // degrees, and eases back to zero while paused. The clamp below keeps it inside that
            // band.
            weaponsTargetRotation.z = Mathf.Lerp(weaponsTargetRotation.z, -(swayAmount * 4.0f) * movement.movementInput.x, swaySmooth * 2.0f * Time.deltaTime);
        } else {
            weaponsTargetRotation.z = Mathf.Lerp(weaponsTargetRotation.z, 0.0f, swaySmooth * 2.0f * Time.deltaTime);
        }

        weaponsTargetRotation.z = Mathf.Clamp(weaponsTargetRotation.z, -(swayAmount * 4.0f), (swayAmount * 4.0f));

        if (playerWeapons != null) {
            // The holder slerps toward the target each frame, which smooths both the x/y sway set
            // in TouchControl and the z roll.
            playerWeapons.localRotation = Quaternion.Slerp(playerWeapons.localRotation, Quaternion.Euler(weaponsTargetRotation), swaySmooth * Time.deltaTime);
        }
    }

    /// <summary>
    /// Axis 0 kicks the view upward by lowering pitch, and axis 1 adds sideways yaw; any other axis
    /// value does nothing.
    /// </summary>
    public void Recoil(float factor, int axis) {

        if (axis == 0) {
            recoilRotation.x -= factor;
        } else if (axis == 1) {
            recoilRotation.y += factor;
        }
    }

    /// <summary>
    /// A touch that begins on the right half of the screen takes the view. Its moves turn the view
    /// and set the weapon sway, and lifting it, cancelling it or dragging it into the left half
    /// releases it.
    /// </summary>
    private void TouchControl() {

        for (int i = 0; i < Input.touchCount; i++) {

            Touch touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began) {

                // A new right-half touch takes over even if another finger already owned the view.
                if (touch.position.x > Screen.width / 2) {
                    fingerID = touch.fingerId;
                    weaponsTargetRotation = new Vector3(0.0f, 0.0f, weaponsTargetRotation.z);
                    UpdateReticles(Vector2.zero);
                }

            } else if (touch.phase == TouchPhase.Moved) {

                if (touch.position.x > Screen.width / 2) {
                    if (fingerID == touch.fingerId) {
                        // Dragging up lowers pitch, so the view looks up, and dragging sideways
                        // adds yaw; Time.smoothDeltaTime evens out spikes in frame time.
                        currentRotation.x -= touch.deltaPosition.y * sensitivity * Time.smoothDeltaTime;
                        currentRotation.y += touch.deltaPosition.x * sensitivity * Time.smoothDeltaTime;

                        if (manager != null) {
                            if (touch.deltaPosition.magnitude > 0.0f && !manager.paused) {
                                // While aiming, sway drops to a quarter and the drag, with y
                                // flipped, is passed to the reticles. When not aiming, the
                                // reticles get zero.
                                if (!control.aiming) {
                                    weaponsTargetRotation.x = -touch.deltaPosition.y * swayAmount * Time.deltaTime;
                                    weaponsTargetRotation.y = touch.deltaPosition.x * swayAmount * Time.deltaTime;
                                    UpdateReticles(Vector2.zero);
                                } else {
                                    weaponsTargetRotation.x = -touch.deltaPosition.y * (swayAmount / 4.0f) * Time.deltaTime;
                                    weaponsTargetRotation.y = touch.deltaPosition.x * (swayAmount / 4.0f) * Time.deltaTime;
                                    UpdateReticles(new Vector2(touch.deltaPosition.x, -touch.deltaPosition.y));
                                }
                            } else {
                                // A finger that has stopped, or a paused game, clears the x/y sway
                                // but keeps the roll coming from movement.
                                weaponsTargetRotation = new Vector3(0.0f, 0.0f, weaponsTargetRotation.z);
                                UpdateReticles(Vector2.zero);
                            }
                        }
                    }
                } else {
                    if (fingerID == touch.fingerId) {
                        fingerID = -1;
                        weaponsTargetRotation = new Vector3(0.0f, 0.0f, weaponsTargetRotation.z);
                        UpdateReticles(Vector2.zero);
                    }
                }

            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

                if (touch.fingerId == fingerID) {
                    fingerID = -1;
                    weaponsTargetRotation = new Vector3(0.0f, 0.0f, weaponsTargetRotation.z);
                    UpdateReticles(Vector2.zero);
                }
            }
        }
    }

    /// <summary>
    /// Only reticles active in the hierarchy get the value; inactive ones keep their previous
    /// input.
    /// </summary>
    public void UpdateReticles(Vector2 input) {
        foreach (Reticle reticle in reticles) {
            if (reticle.gameObject.activeInHierarchy) {
                reticle.input = input;
            }
        }
    }
}
