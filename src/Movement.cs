/*
 * Moves the player's CharacterController with a floating touch joystick on the left half of the
 * screen. It switches speed and gravity for parachuting, crouching, running and walking, and
 * drives the walk, run and jump states of the weapons animator. Each Update draws the joystick at
 * the tracked touch, turns the knob offset into input, picks a speed, builds the move vector,
 * clamps the position to the limit box, applies gravity and moves, then handles touches for the
 * next frame and passes input to ControlManager. Look reads movementInput for the weapon roll.
 * Pushing the stick more than halfway forward presses run.
 */
using UnityEngine;

public class Movement : MonoBehaviour {

    public float walkSpeed;
    public float crouchSpeed;
    public float runSpeed;
    public float jumpSpeed;
    public float gravity;
    public float parachuteSpeed;
    public float parachuteGravity;

    public Animator weaponsAnimator;

    public Vector2 limit;

    private float currentSpeed;
    private float currentGravity;

    private bool grounded;
    private bool showJoystick;

    private Vector3 moveDirection = Vector3.zero;
    private CharacterController controller;
    private ControlManager control;
    private Parachute parachute;
    private Footsteps footsteps;
    private RectTransform joystick;

    public Vector2 input;

    public Vector2 movementInput;

    private Vector2 initialPosition;
    private Vector2 currentPosition;

    private int fingerID = -1;

    private void Start() {

        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
        controller = GetComponent<CharacterController>();

        if (GetComponent<Parachute>()) {
            parachute = GetComponent<Parachute>();
        }

        footsteps = transform.root.GetComponent<Footsteps>();
        currentSpeed = walkSpeed;
        currentGravity = gravity;

        joystick = control.joystick;
    }

    private void Update() {

        // The joystick fades in where the finger first touched, and the knob follows the finger.
        // The knob's local offset is then clamped to half the joystick width so it stays inside
        // the ring.
        if (showJoystick) {
            if (!control.paused) {
                joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 1.0f, 6.0f * Time.deltaTime);
            } else {
                joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 0.0f, 6.0f * Time.deltaTime);
            }
            joystick.transform.position = initialPosition;
            joystick.transform.GetChild(0).position = currentPosition;

            Vector2 move = joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition;
            move = Vector2.ClampMagnitude(move, joystick.sizeDelta.x / 2.0f);

            joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition = move;
        } else {
            joystick.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(joystick.GetComponent<CanvasGroup>().alpha, 0.0f, 6.0f * Time.deltaTime);
            joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition = Vector2.zero;
        }

        // The knob offset divided by the radius gives input in -1 to 1 on each axis; a knob 25
        // units to the right on a joystick 100 wide gives x = 0.5.
        input = joystick.transform.GetChild(0).GetComponent<RectTransform>().localPosition / (joystick.sizeDelta.x / 2.0f);

        // movementInput is input passed through Utility.Remap with the ranges 0 to 0.5 and 0 to 1,
        // then limited to a length of at most 1.
        movementInput.x = Utility.Remap(input.x, 0.0f, 0.5f, 0.0f, 1.0f);
        movementInput.y = Utility.Remap(input.y, 0.0f, 0.5f, 0.0f, 1.0f);
        movementInput = Vector2.ClampMagnitude(movementInput, 1.0f);

        // Parachute speed and gravity apply until the Parachute component reports landing; with no
        // Parachute this branch is skipped.
        if (parachute != null && !parachute.landed) {
            currentSpeed = parachuteSpeed;
            currentGravity = parachuteGravity;
        } else {
            currentGravity = gravity;

            // Crouching shrinks the controller toward height 1 and uses crouch speed unless run is
            // pressed. Otherwise height eases back to 2, and run speed needs run pressed with no
            // crouch.
            if (control.crouching && !control.runPressed) {
                currentSpeed = crouchSpeed;
                controller.height = Mathf.Lerp(controller.height, 1.0f, Time.deltaTime * 6.0f);
            } else {
                controller.height = Mathf.Lerp(controller.height, 2.0f, Time.deltaTime * 6.0f);

                if (control.runPressed && !control.crouching) {
                    currentSpeed = runSpeed;
                } else {
                    currentSpeed = walkSpeed;
                }
            }
        }

        // The run animation plays at a speed equal to the raw stick length. Walk plays only while
        // grounded, moving and not aiming, at the length of movementInput.
        if (weaponsAnimator != null && !control.paused) { 
            if (control.runPressed && !control.crouching) {
                weaponsAnimator.SetBool("Run", true);
                weaponsAnimator.SetBool("Walk", false);
                weaponsAnimator.speed = input.magnitude;
            } else if (controller.velocity.magnitude > 0.0f && grounded && !control.aiming) {
                weaponsAnimator.SetBool("Walk", true);
                weaponsAnimator.SetBool("Run", false);
                weaponsAnimator.speed = movementInput.magnitude;
            } else {
                weaponsAnimator.SetBool("Walk", false);
                weaponsAnimator.SetBool("Run", false);
                weaponsAnimator.speed = 1.0f;
            }
        } else {
            weaponsAnimator.SetBool("Walk", false);
            weaponsAnimator.SetBool("Run", false);
            weaponsAnimator.speed = 1.0f;
        }

        // Jump shows while airborne and not crouching, and it sets the animator speed back to 1.
        if (grounded || control.crouching) {
            weaponsAnimator.SetBool("Jump", false);
        } else {
            weaponsAnimator.SetBool("Jump", true);
            weaponsAnimator.speed = 1.0f;
        }

        // On the ground, y is -1 before scaling, which presses the controller into the floor so
        // the Below flag stays set; a jump replaces y with jumpSpeed. In the air, y carries over
        // from the last frame so gravity builds up, and only x and z are scaled by speed.
        if (!control.paused) {
            if (grounded) {
                // Running uses the raw input, while walking uses the remapped movementInput.
                if (control.runPressed) {
                    moveDirection = new Vector3(input.x, -1.0f, input.y);
                } else {
                    moveDirection = new Vector3(movementInput.x, -1.0f, movementInput.y);
                }
                moveDirection = transform.TransformDirection(moveDirection);
                moveDirection *= currentSpeed;

                if (control.jumpPressed) {
                    moveDirection.y = jumpSpeed;
                }

            } else {

                if (control.runPressed) {
                    moveDirection = new Vector3(input.x, moveDirection.y, input.y);
                } else {
                    moveDirection = new Vector3(movementInput.x, moveDirection.y, movementInput.y);
                }
                moveDirection = transform.TransformDirection(moveDirection);
                moveDirection.x *= currentSpeed;
                moveDirection.z *= currentSpeed;
            }
        } else {
            // When paused, the run and jump presses and the horizontal motion are cleared, but
            // gravity still acts.
            control.runPressed = false;
            control.jumpPressed = false;
            moveDirection = new Vector3(0.0f, moveDirection.y, 0.0f);
        }

        if (control.runPressed) {
            footsteps.factor = input.magnitude;
        } else {
            footsteps.factor = movementInput.magnitude;
        }

        Vector3 position = transform.position;
        // Keeps the player inside a box of ±limit.x by ±limit.y around the world origin. The clamp
        // runs before this frame's Move, so any overshoot from it is clamped on the next frame.
        position = new Vector3(Mathf.Clamp(position.x, -limit.x, limit.x), position.y, Mathf.Clamp(position.z, -limit.y, limit.y));
        transform.position = position;

        moveDirection.y -= currentGravity * Time.deltaTime;
        // grounded comes from the collision flags of this Move and is used by the next frame's
        // branches.
        grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;

        TouchControl();

        control.input = input;
    }

    private void TouchControl() {

        // Forward stick past 0.5 presses run and anything less releases it, so running follows the
        // stick.
        if (input.y > 0.5f){
            control.RunPress();
        } else {
            control.RunRelease();
        }

        for (int i = 0; i < Input.touchCount; i++) {

            Touch touch = Input.GetTouch(i);

            // A touch claims the joystick only if it begins on the left half while no finger owns
            // it; its starting point becomes the joystick centre.
            if (touch.phase == TouchPhase.Began && fingerID == -1) {

                if (touch.position.x < Screen.width / 2) {
                    fingerID = touch.fingerId;

                    initialPosition = touch.position;
                    currentPosition = touch.position;

                    showJoystick = true;
                }

            } else if (touch.phase == TouchPhase.Moved) {

                if (touch.position.x < Screen.width / 2) {
                    if (fingerID == touch.fingerId) {
                        currentPosition = touch.position;
                    }
                } else {
                    // A tracked finger dragged into the right half releases the joystick, the same
                    // as lifting it.
                    if (fingerID == touch.fingerId) {
                        fingerID = -1;

                        initialPosition = Vector3.zero;
                        currentPosition = Vector3.zero;

                        showJoystick = false;
                    }
                }

            } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {

                if (touch.fingerId == fingerID) {
                    fingerID = -1;

                    initialPosition = Vector3.zero;
                    currentPosition = Vector3.zero;

                    showJoystick = false;
                }
            }
        }
    }
}
