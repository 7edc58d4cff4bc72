/*
 * Drives one AI bot from parachute descent through looting to combat, all from Update each frame.
 * Until the Parachute reports landed, the bot steers toward a point near the closest town. After
 * landing, BotState turns the State into speed and capsule height, and the bot moves along its
 * facing or strafes at random while shooting. Every 20 frames an ungeared bot chases the nearest
 * item and the animator is synced with the held weapon. Every 10 frames a geared bot picks the
 * nearest player and sets the weapon's fire state, or heads for the gas. targetPosition is the
 * shared goal that these branches and the invoked timers overwrite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BotControllerOptimized : MonoBehaviour
{
    // Bot Settings
    public int skill;

    public enum State { Idle, Walking, Running, Crouching, Jumping }

    /// <summary>
    /// Set on grounded frames from injury, shooting and heading angle, and by the combat distance
    /// bands every 10 frames. BotState reads it at the start of the next frame, so speed follows
    /// the choice one frame later.
    /// </summary>
    public State state;

    /// <summary>
    /// Lerp rate for body and spine rotation; Start replaces it with skill + 1, so 2 or 3.
    /// </summary>
    public float lookingSpeed;
    public float walkSpeed;
    public float runSpeed;
    public float crouchSpeed;
    public float jumpSpeed;
    /// <summary>
    /// Subtracted from moveDirection.y, scaled by frame time, each frame. parachuteGravity replaces
    /// it until landing, and parachuteSpeed is the forward speed during descent.
    /// </summary>
    public float gravity;
    public float parachuteSpeed;
    public float parachuteGravity;

    public Vector2 limit;

    /// <summary>
    /// Rotated apart from the body toward lookingPosition, which keeps its height, so the upper
    /// body can aim up or down while the root only turns around the vertical.
    /// </summary>
    public Transform spine;
    public Animator animator;

    /// <summary>
    /// Only layers in this mask are seen by the 0.8-unit forward probe in IsStuck.
    /// </summary>
    public LayerMask layerMask;

    private float currentSpeed;
    private float currentGravity;
    /// <summary>
    /// Comes from the Below collision flag of the previous frame's Move, and is read early in the
    /// next Update and by AnimationControl.
    /// </summary>
    private bool grounded;

    /// <summary>
    /// True while a target player is in range and in sight; it switches grounded movement to the
    /// random strafe.
    /// </summary>
    public bool shooting;
    /// <summary>
    /// Held true for 2 or 3 seconds by UnStuck. While set, item and player searches are skipped and
    /// RandomTarget picks a new targetPosition every 2 seconds.
    /// </summary>
    public bool stuck;

    private CharacterController controller;
    private Parachute parachute;

    private Vector3 targetPosition;
    /// <summary>
    /// Horizontal vector from the bot to targetPosition with y zeroed; its length is the remaining
    /// ground distance that ends the glide within 2 units.
    /// </summary>
    private Vector3 headingPosition;
    /// <summary>
    /// Aim vector for the spine: toward the target player when a geared bot can see one, otherwise
    /// toward targetPosition.
    /// </summary>
    private Vector3 lookingPosition;
    /// <summary>
    /// Degrees between the heading and looking vectors; under 60 lets a bot that is not shooting
    /// run, otherwise it walks.
    /// </summary>
    private float headingAngle;
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Refreshed every 2 seconds by RandomMoveDirection while shooting.
    /// </summary>
    private Vector3 randomMoveDirection = Vector3.zero;

    private Bot bot;
    private BotManager botManager;
    private GameObject targetItem;
    private GameObject targetPlayer;
    public BotWeaponManager weaponsManager;
    public BotWeapon currentWeapon;

    void Start()
    {
        // All town, item and player searches go through the BotManager found on the object tagged
        // Manager.
        botManager = GameObject.FindGameObjectWithTag("Manager").GetComponent<BotManager>();

        controller = GetComponent<CharacterController>();
        bot = GetComponent<Bot>();

        if (GetComponent<Parachute>())
        {
            parachute = GetComponent<Parachute>();
        }

        // Starting values only. Update overwrites them with parachute values in the air and with
        // gravity and BotState's speed after landing.
        currentSpeed = walkSpeed;
        currentGravity = gravity;

        skill = Random.Range(1, 3);
        lookingSpeed = skill + 1;
    }

    void Update()
    {
        // Air phase: fall slowly and glide toward a landing point that is picked once.
        if (!parachute.landed)
        {
            currentSpeed = parachuteSpeed;
            currentGravity = parachuteGravity;

            // Vector3.zero marks a landing point not yet chosen, so the point is picked on the
            // first airborne frame and kept afterwards.
            if (targetPosition == Vector3.zero)
            {
                // The landing point is the closest town's position shifted by a whole number from
                // -50 to 49 on x and z, then set to ground height by a downward raycast. For
                // example, a town at (200, 0, 300) with offsets 12 and -40 gives (212, ground,
                // 260).
                targetPosition = botManager.FindClosestTownPosition(transform.position);
                targetPosition.x += Random.Range(-50, 50);
                targetPosition.z += Random.Range(-50, 50);

                targetPosition.y = botManager.GetLandingHeightPosition(targetPosition);
            }

            else if (headingPosition.magnitude > 2)
            {
                // headingPosition still holds the previous frame's value here because it is
                // recomputed below. While more than 2 units away horizontally, the bot glides
                // along its facing at parachuteSpeed and keeps its vertical speed.
                moveDirection = new Vector3(transform.forward.x, moveDirection.y, transform.forward.z);
                moveDirection.x *= currentSpeed;
                moveDirection.z *= currentSpeed;
            }

            else
            {
                // Within 2 units horizontal motion stops and the bot only falls.
                moveDirection = new Vector3(0, moveDirection.y, 0);
            }
        }

        else
        {
            // After landing normal gravity applies, and BotState turns the state chosen on earlier
            // frames into speed and capsule height.
            currentGravity = gravity;

            BotState();

            if (grounded)
            {
                if (shooting)  // Shooting state movement logic
                {
                    // Starts the 2-second strafe timer once; the IsInvoking check keeps later
                    // frames from stacking more timers.
                    if (!IsInvoking("RandomMoveDirection"))
                    {
                        InvokeRepeating("RandomMoveDirection", 0.0f, 2.0f);
                    }

                    moveDirection = randomMoveDirection;
                    moveDirection *= currentSpeed;
                }
                else
                {
                    // No longer shooting, so the strafe timer stops and movement returns to the
                    // facing direction.
                    if (IsInvoking("RandomMoveDirection"))
                    {
                        CancelInvoke("RandomMoveDirection");
                    }

                    // y is reset to -9.8 each grounded frame before scaling by currentSpeed, so
                    // the downward push does not build up while on the ground.
                    moveDirection = new Vector3(transform.forward.x, -9.8f, transform.forward.z);
                    moveDirection *= currentSpeed;
                }

                // Injury forces walking, which BotState then halves. Otherwise a bot that is not
                // shooting runs when the heading angle is under 60 degrees and walks when it is
                // not. While shooting, the combat bands set the state instead.
                if (bot.injured)
                {
                    state = State.Walking;
                }
                else if (!shooting)
                {
                    if (headingAngle < 60)
                    {
                        state = State.Running;
                    }
                    else
                    {
                        state = State.Walking;
                    }
                }

                // Counts as stuck only when nearly still (under 0.1 units per second), blocked 0.8
                // units ahead and not already stuck. Integer Random.Range(2, 4) makes the stuck
                // period 2 or 3 seconds.
                if (controller.velocity.magnitude < 0.1f && IsStuck() && !stuck)
                {
                    StartCoroutine(UnStuck(Random.Range(2, 4)));
                }

            }
            
            else
            {
                // Airborne after landing, horizontal motion stops and only the vertical speed
                // carries over.
                moveDirection = new Vector3(0, moveDirection.y, 0);
            }
        }

        // Recomputed after the movement decisions, so the distance checks above use last frame's
        // value. Zeroing y makes the body turn only around the vertical.
        headingPosition = targetPosition - transform.position;
        headingPosition.y = 0;

        // Each frame the body turns a fraction Time.deltaTime * lookingSpeed of the remaining
        // angle. At 60 fps and lookingSpeed 3 that is 5 percent per frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(headingPosition), Time.deltaTime * lookingSpeed);

        // Only a geared bot aims at a player, and PlayerOnSight casts a ray for this every frame.
        if (bot.geared)
        {
            if (!PlayerOnSight())
            {
                lookingPosition = targetPosition - transform.position;
            }
            else
            {
                lookingPosition = targetPlayer.transform.position - transform.position;
            }
        }
        else
        {
            lookingPosition = targetPosition - transform.position;
        }

        // While stuck, RandomTarget picks a nearby goal every 2 seconds; the invoke is cancelled
        // once UnStuck clears the flag.
        if (stuck)
        {
            if (!IsInvoking("RandomTarget"))
            {
                InvokeRepeating("RandomTarget", 0.0f, 2.0f);
            }
        }
        else    
        {
            CancelInvoke("RandomTarget");
        }

        // Measured after both vectors are updated, so the next frame's run or walk choice uses
        // this frame's aim.
        headingAngle = Vector3.Angle(headingPosition, lookingPosition);

        spine.rotation = Quaternion.Lerp(spine.rotation, Quaternion.LookRotation(lookingPosition), Time.deltaTime * lookingSpeed);

        // Runs on every 20th frame only, so FindClosestItem's tag search happens at most three
        // times a second at 60 fps.
        if (Time.frameCount % 20 == 0)
        {
            if (parachute.landed && !bot.geared && !stuck)
            {
                // A null target triggers a new nearest-item search. This includes an item
                // destroyed after pickup, because Unity compares destroyed objects equal to null.
                if (targetItem == null)
                {
                    targetItem = botManager.FindClosestItem(transform.position);
                }

                else
                {
                    // Pickup items by passing through them
                    targetPosition = targetItem.transform.position;

                    float distance = Vector3.Distance(transform.position, targetPosition);

                    // Pickup happens by passing close. Under 3 units it is immediate. Between 3
                    // and 6 units it happens only when the z offset alone exceeds 1, so an item 4
                    // units away with a z offset of 2 is taken, but one 4 units away along x only
                    // is not.
                    if (distance < 3)
                    {
                        Item item = targetItem.GetComponent<Item>();
                        PickupItem(item);
                    }
                    else if (distance < 6)
                    {
                        if (Mathf.Abs(transform.position.z - targetItem.transform.position.z) > 1)
                        {
                            Item item = targetItem.GetComponent<Item>();
                            PickupItem(item);
                        }
                    }
                }
            }

            // Copies the weapon manager's current weapon into this controller and the Bot.
            // Animator layer 1 is fully on while armed and off otherwise.
            if (weaponsManager.currentWeapon != null)
            {
                currentWeapon = weaponsManager.currentWeapon.GetComponent<BotWeapon>();
                bot.currentWeapon = currentWeapon;

                animator.SetLayerWeight(1, 1);

                // The Shot animation plays only while the weapon is set to fire and its magazine
                // still holds rounds.
                if (currentWeapon.shooting && currentWeapon.currentMagazine > 0)
                {
                    animator.SetBool("Shot", true);
                }
                else
                {
                    animator.SetBool("Shot", false);
                }
            }
            else
            {
                animator.SetLayerWeight(1, 0);
            }
        }

        // Player search runs every 10th frame. FindClosestPlayer returns null when no other
        // player exists, and the bot then acts as if nobody were in sight.
        if (Time.frameCount % 10 == 0)
        {
            if (bot.geared && !stuck)
            {
                targetPlayer = botManager.FindClosestPlayer(gameObject, transform.position);
                targetPosition = targetPlayer != null ? targetPlayer.transform.position : targetPosition;

                float distance = targetPlayer != null ? Vector3.Distance(transform.position, targetPlayer.transform.position) : Mathf.Infinity;
                // currentWeapon is read here, so it has to be assigned before a geared bot reaches
                // this line.
                float weaponRange = currentWeapon.range;

                if (distance < weaponRange && PlayerOnSight())
                {
                    shooting = true;

                    // Distance bands relative to range set the stance and currentRate, the wait
                    // between shots in NextShoot, so a larger value fires slower. With range 100,
                    // a target at 70 gives walking and 2 to 4 times rateOfFire, at 40 crouching
                    // and 1 to 2 times, and at 20 walking at the base rate.
                    if (distance > weaponRange / 2)
                    {
                        state = State.Walking;
                        currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire * 2, currentWeapon.rateOfFire * 4);
                    }
                    else if (distance > weaponRange / 4)
                    {
                        state = State.Crouching;
                        currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire, currentWeapon.rateOfFire * 2);
                    }
                    else
                    {
                        state = State.Walking;
                        currentWeapon.currentRate = currentWeapon.rateOfFire;
                    }

                    currentWeapon.shooting = true;
                }
                else
                {
                    // Out of range or sight the bot holds fire. If a Gas-tagged object exists, it
                    // heads for a point offset by whole numbers from -25 to 24 on x and z;
                    // otherwise the current goal stays.
                    currentWeapon.shooting = false;
                    shooting = false;

                    GameObject gas = GameObject.FindGameObjectWithTag("Gas");

                    if (gas != null)
                    {
                        targetPosition = gas.transform.position;
                        targetPosition.x += Random.Range(-25, 25);
                        targetPosition.z += Random.Range(-25, 25);
                    }
                }
            }
        }

        // Animator flags are set after the state changes and before this frame's Move, so they use
        // the velocity from the previous Move.
        AnimationControl();

        // Gravity builds up in moveDirection.y, and the Below flag of this Move sets grounded for
        // the next frame.
        moveDirection.y -= currentGravity * Time.deltaTime;
        grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;
    }

    /// <summary>
    /// Maps the state to currentSpeed, with Jumping leaving it unchanged. It also eases the capsule
    /// height toward 1 when crouching and 2 otherwise, closing Time.deltaTime * 6 of the gap each
    /// frame.
    /// </summary>
    void BotState()
    {
        if (state == State.Idle)
        {
            currentSpeed = 0;
        }
        else if (state == State.Crouching)
        {
            currentSpeed = crouchSpeed;
        }
        else if (state == State.Walking)
        {
            if (bot.injured)
            {
                // Injured walking uses half walkSpeed, so 4 becomes 2.
                currentSpeed = walkSpeed / 2;
            }
            else
            {
                currentSpeed = walkSpeed;
            }
        }
        else if (state == State.Running)
        {
            currentSpeed = runSpeed;
        }

        if (state == State.Crouching)
        {
            controller.height = Mathf.Lerp(controller.height, 1f, Time.deltaTime * 6);
        }
        else
        {
            controller.height = Mathf.Lerp(controller.height, 2f, Time.deltaTime * 6);
        }
    }

    /// <summary>
    /// Sets the locomotion bools from the state, injury and the controller's real speed, then sets
    /// the Grounded bool.
    /// </summary>
    public void AnimationControl()
    {
        if (state == State.Crouching)
        {
            animator.SetBool("Run", false);
            animator.SetBool("Crouch", true);
            animator.SetBool("Walk", false);

            // Crouch Walk follows the actual speed over 0.5, not the state.
            if (controller.velocity.magnitude > 0.5f)
            {
                animator.SetBool("Crouch Walk", true);
            }
            else
            {
                animator.SetBool("Crouch Walk", false);
            }

            animator.SetBool("Injured Walk", false);
        }
        else
        {
            if (state == State.Idle)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Crouch", false);
                animator.SetBool("Crouch Walk", false);
                animator.SetBool("Walk", false);
                animator.SetBool("Injured Walk", false);
            }

            // An injured bot gets the Injured Walk flag only in the Walking state, which Update
            // forces for injured grounded bots.
            if (bot.injured)
            {
                if (state == State.Walking)
                {
                    animator.SetBool("Run", false);
                    animator.SetBool("Crouch", false);
                    animator.SetBool("Crouch Walk", false);
                    animator.SetBool("Walk", false);
                    animator.SetBool("Injured Walk", true);
                }
            }
            else
            {
                if (state == State.Walking)
                {
                    animator.SetBool("Run", false);
                    animator.SetBool("Crouch", false);
                    animator.SetBool("Crouch Walk", false);
                    animator.SetBool("Walk", true);
                }
                else if (state == State.Running)
                {
                    animator.SetBool("Run", true);
                    animator.SetBool("Crouch", false);
                    animator.SetBool("Crouch Walk", false);
                    animator.SetBool("Walk", false);
                }

                animator.SetBool("Injured Walk", false);
            }

            // In any standing state, moving slower than 0.5 units per second clears the move
            // flags, so a blocked runner shows as idle.
            if (controller.velocity.magnitude < 0.5 && state != State.Crouching)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Walk", false);
                animator.SetBool("Injured Walk", false);
            }
        }

        // Crouching always reports grounded to the animator.
        if (state != State.Crouching)
        {
            if (grounded)
            {
                animator.SetBool("Grounded", true);
            }
            else
            {
                animator.SetBool("Grounded", false);
            }
        }
        else
        {
            animator.SetBool("Grounded", true);
        }
    }

    /// <summary>
    /// Maps a gear item's name to the index passed to Bot.EquipGear; names not listed here equip
    /// nothing.
    /// </summary>
    public void PickupGear(string itemName)
    {
        if (itemName == "Chestplate")
        {
            bot.EquipGear(0);
        }
        else if (itemName == "Heavy Chestplate")
        {
            bot.EquipGear(1);
        }
        else if (itemName == "Helmet")
        {
            bot.EquipGear(2);
        }
        else if (itemName == "Heavy Helmet")
        {
            bot.EquipGear(3);
        }
    }

    /// <summary>
    /// Casts an unlimited ray from the bot toward the target player, filtered by the current
    /// weapon's layer mask. Sight counts only when the first hit's root is tagged Player, so cover
    /// in between blocks it. currentWeapon is read whenever a target player exists.
    /// </summary>
    public bool PlayerOnSight()
    {
        if (targetPlayer != null)
        {
            RaycastHit hit;
            Vector3 direction = targetPlayer.transform.position - transform.position;

            if (Physics.Raycast(transform.position, direction, out hit, Mathf.Infinity, currentWeapon.layer))
            {
                if (hit.transform.root.tag == "Player")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Invoked every 2 seconds while shooting; the -9.8 y is the downward push carried into the
    /// strafe's vertical speed.
    /// </summary>
    private void RandomMoveDirection()
    {
        randomMoveDirection = new Vector3(Random.Range(-1, 1), -9.8f, Random.Range(-1, 1));
    }

    /// <summary>
    /// Picks a point at whole offsets from -10 to 9 on x and z around the bot; invoked every 2
    /// seconds while stuck.
    /// </summary>
    private void RandomTarget()
    {
        targetPosition = transform.position;
        targetPosition.x += Random.Range(-10, 10);
        targetPosition.z += Random.Range(-10, 10);
    }

    /// <summary>
    /// Probes 0.8 units straight ahead on layerMask. Terrain, objects tagged Ignore Stuck, player
    /// hierarchies and an object named Asphalt do not count as blockers.
    /// </summary>
    public bool IsStuck()
    {
        RaycastHit hit;
        Vector3 direction = transform.forward;

        if (Physics.Raycast(transform.position, direction, out hit, 0.8f, layerMask))
        {
            if (hit.transform.tag != "Terrain"
                && hit.transform.tag != "Ignore Stuck"
                && hit.transform.root.tag != "Player"
                && hit.transform.name != "Asphalt")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Holds the stuck flag for duration seconds. Update checks the flag before starting one, so
    /// these coroutines do not overlap.
    /// </summary>
    IEnumerator UnStuck(float duration)
    {
        stuck = true;
        yield return new WaitForSeconds(duration);
        stuck = false;
    }

    /// <summary>
    /// Applies the item by type and then destroys targetItem rather than the passed item, so
    /// callers pass targetItem's own Item component as Update does. Weapons are added with the
    /// magazine and reserve counts stored on the pickup; other types are only removed.
    /// </summary>
    public void PickupItem(Item item)
    {
        if (item.itemType == Item.ItemType.Gear)
        {
            PickupGear(item.itemName);
            Destroy(targetItem.gameObject);
        }
        else if (item.itemType == Item.ItemType.Weapon)
        {
            WeaponItem weaponItem = item.GetComponent<WeaponItem>();
            weaponsManager.AddWeapon(item.itemName, weaponItem.currentMagazine, weaponItem.totalBullets);
            Destroy(targetItem.gameObject);
        }
        else
        {
            Destroy(targetItem.gameObject);
        }
    }
}
