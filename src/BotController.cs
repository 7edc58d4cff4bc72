/*
 * Drives a bot's behavior each frame with a CharacterController. First it parachutes toward a
 * random point near the closest town. After landing it walks to the nearest item and picks it up.
 * Once it holds a weapon it chases and shoots the closest visible player, or heads toward the gas
 * object when none is in range or sight. targetPosition steers the body yaw, lookPosition steers
 * the spine, and the angle between movement and lookPosition chooses between running and walking.
 * Gravity builds up in moveDirection.y, and CollisionFlags from Move set grounded. Position
 * clamping, the armed flag and animator updates run only every third frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotController : MonoBehaviour
{
    /// <summary>
    /// Set in Start to 1 or 2, because the int overload of Random.Range excludes 3. lookingSpeed
    /// becomes 2 or 3, which scales every rotation lerp.
    /// </summary>
    public int skill;

    public BotWeaponManager weaponsManager;
    public BotWeapon currentWeapon;

    public enum State
    {
        Idle,
        Walking,
        Running,
        Crouching,
        Jumping
    }
    public State state;

    public float lookingSpeed;
    public float walkSpeed;
    public float crouchSpeed;
    public float runSpeed;
    public float jumpSpeed;
    public float gravity;

    public float parachuteSpeed;
    public float parachuteGravity;

    /// <summary>
    /// Half-extents of the allowed area: x bounds world x and y bounds world z, each from -limit to
    /// +limit.
    /// </summary>
    public Vector2 limit;

    public Transform spine;

    public Animator animator;
    public LayerMask layerMask;

    public bool injured;
    public GameObject injuredParticle;

    Vector3 moveDirection = Vector3.zero;
    Vector3 randomMoveDirection = Vector3.zero;

    float currentSpeed;
    float currentGravity;
    bool grounded;
    bool canChangeDirection = true;

    CharacterController controller;
    Parachute parachute;
    GameObject closestTown;
    GameObject closestItem;
    GameObject closestPlayer;
    Vector3 targetPosition;
    Vector3 lookPosition;
    float headingAngle;

    Bot bot;
    BotManager botManager;


    bool armed;
    bool stuck;
    bool shooting;

    bool canRotateIfStuck = true;
    Vector3 stuckRotation;
    /// <summary>
    /// Handle of the running CantGetThisItem coroutine, or null. It lets Update start at most one
    /// timer and stop it again.
    /// </summary>
    IEnumerator cantGetThisItem;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        bot = GetComponent<Bot>();
        botManager = GameObject.FindGameObjectWithTag("Manager").GetComponent<BotManager>();

        // Update reads parachute.landed on every frame.
        if (GetComponent<Parachute>())
        {
            parachute = GetComponent<Parachute>();
        }

        currentSpeed = walkSpeed;
        currentGravity = gravity;

        skill = Random.Range(1, 3);
        lookingSpeed = skill + 1;

        injured = false;
    }

    void Update()
    {
        // While the bot is still in the air, parachute speed and gravity apply. A landing point is
        // chosen once, with x and z offset by -50 to 49 from the closest town and y taken from a
        // downward raycast.
        if (!parachute.landed)
        {
            currentSpeed = parachuteSpeed;
            currentGravity = parachuteGravity;

            if (closestTown == null)
            {
                closestTown = botManager.FindClosestTown(transform.position);

                Vector3 location = closestTown.transform.position;

                location.x += Random.Range(-50, 50);
                location.z += Random.Range(-50, 50);
                location.y = GetLandingHeightPosition(location);

                targetPosition = location;
            }
        }
        else
        {
            currentGravity = gravity;
        }

        if (grounded)
        {
            if (state == State.Idle)
            {
                currentSpeed = 0f;
            }
            else if (state == State.Crouching)
            {
                currentSpeed = crouchSpeed;
            }
            else if (state == State.Walking)
            {
                if(!injured)
                {
                    currentSpeed = walkSpeed;
                }
                else
                {
                    currentSpeed = walkSpeed / 2f;
                }
            }
            else if (state == State.Running)
            {
                currentSpeed = runSpeed;
            }

            // The capsule height eases toward 1 while crouching and toward 2 otherwise, covering a
            // fraction of 6 times deltaTime each frame.
            if (state == State.Crouching)
            {
                controller.height = Mathf.Lerp(controller.height, 1f, Time.deltaTime * 6);
            }
            else
            {
                controller.height = Mathf.Lerp(controller.height, 2f, Time.deltaTime * 6);
            }
        }

        if (grounded)
        {
            if(shooting)
            {
                if(canChangeDirection)
                {
                    // Random.Range(1, 2) on ints is always 1, so the strafe direction changes
                    // every second. Its x and z components come from -1, 0 or 1.
                    StartCoroutine(RandomDirection(Random.Range(1, 2)));
                    randomMoveDirection = new Vector3(Random.Range(-1, 2), -1, Random.Range(-1, 2));
                }
                moveDirection = new Vector3(transform.forward.x, -1, transform.forward.z);
                moveDirection = randomMoveDirection;
                moveDirection *= currentSpeed;
            }
            else
            {
                moveDirection = new Vector3(transform.forward.x, -1, transform.forward.z);
                moveDirection *= currentSpeed;
            }

            // Injury forces walking, and so does firing while armed. Otherwise headingAngle
            // decides between running and walking.
            if (injured)
            {
                state = State.Walking;
            }
            else
            {
                if (armed && currentWeapon.shooting)
                {
                    state = State.Walking;
                }
                else
                {
                    // headingAngle is the angle between movement and aim; under 60 degrees the bot
                    // runs.
                    if (headingAngle < 60)
                    {
                        state = State.Running;
                    }
                    else
                    {
                        state = State.Walking;
                    }
                }
            }
            // A bot that is almost still and has a non-ignored obstacle within 0.8 units ahead is
            // marked stuck for 1 second, since the int Random.Range(1, 2) returns 1.
            if (controller.velocity.magnitude < 0.1f && IsStuck() && !stuck)
            {
                StartCoroutine(UnStuck(Random.Range(1, 2)));
            }
        }
        else if (!parachute.landed)
        {
            // The bot glides on until it is within 2 units of the target across the ground, then
            // horizontal drift stops and it drops straight down.
            if (new Vector2(targetPosition.x - transform.position.x, targetPosition.z - transform.position.z).magnitude > 2f)
            {
                // The vertical part of moveDirection is kept, so gravity keeps adding to it across
                // frames during the glide.
                moveDirection = new Vector3(transform.forward.x, moveDirection.y, transform.forward.z);
                moveDirection.x *= currentSpeed;
                moveDirection.z *= currentSpeed;
            }
            else
            {
                moveDirection = new Vector3(0f, moveDirection.y, 0f);
            }
        }
        else
        {
            // When landed but not grounded, horizontal motion is removed and the bot only falls.
            moveDirection = new Vector3(0f, moveDirection.y, 0f);
        }

        if (!stuck)
        {
            // Flattening y keeps the body's yaw level, so the bot never tilts toward a target
            // above or below it.
            Vector3 pos = targetPosition - transform.position;
            pos.y = 0;

            Quaternion rotation = Quaternion.LookRotation(pos);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * lookingSpeed);

            if (armed)
            {
                if (!PlayerOnSight())
                {
                    lookPosition = transform.forward;
                }
                else
                {
                    lookPosition = closestPlayer.transform.position - transform.position;
                }
            }
            else
            {
                lookPosition = targetPosition - transform.position;
            }

            // After this block, lookPosition points from the bullet spawn to the target when a
            // weapon is held, and from the body otherwise. The spine rotation and headingAngle use
            // this value.
            if (currentWeapon != null)
            {
               lookPosition = targetPosition - currentWeapon.bulletSpawn.position;
            }
            else
            {
                lookPosition = targetPosition - transform.position;
            }

            Quaternion spineRotation = Quaternion.LookRotation(lookPosition);
            spine.rotation = Quaternion.Lerp(spine.rotation, spineRotation, Time.deltaTime * lookingSpeed);
        }
        else
        {
            if(stuck && !shooting)
            {
                // One random yaw between -360 and 359 degrees is chosen per stuck period. UnStuck
                // re-enables the choice when the period ends.
                if(canRotateIfStuck)
                {
                    stuckRotation = new Vector3(0f, Random.Range(-360, 360), 0f);
                    canRotateIfStuck = false;
                }

                Quaternion rotation = Quaternion.Euler(stuckRotation);
                transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * lookingSpeed);

                lookPosition = targetPosition - transform.position;
                Quaternion spineRotation = Quaternion.LookRotation(lookPosition);
                spine.rotation = Quaternion.Lerp(spine.rotation, spineRotation, Time.deltaTime * lookingSpeed);
            }
        }

        if (parachute.landed && !armed && !shooting)
        {
            if (closestItem == null)
            {
                closestItem = botManager.FindClosestItem(transform.position);
            }

            targetPosition = closestItem.transform.position;

            float distance = Vector3.Distance(transform.position, closestItem.transform.position);

            // Inside 6 units one 6-second timer starts that takes the item anyway; leaving that
            // range or reaching the item stops it.
            if (distance < 6f)
            {
                if (cantGetThisItem == null)
                {
                    cantGetThisItem = CantGetThisItem();
                    StartCoroutine(cantGetThisItem);
                }
            }
            else if (cantGetThisItem != null)
            {
                StopCoroutine(cantGetThisItem);
                cantGetThisItem = null;
            }

            // Within 3 units the item is taken at once. Gear goes through PickupGear, weapons are
            // passed to AddWeapon with their magazine and total bullets, and any other type is
            // only destroyed.
            if (distance < 3f)
            {
                StopCoroutine(cantGetThisItem);
                cantGetThisItem = null;

                Item itm = closestItem.GetComponent<Item>();

                if (itm.itemType == Item.ItemType.Gear)
                {
                    PickupGear(itm.itemName);
                    Destroy(closestItem.gameObject);
                }
                else if (itm.itemType == Item.ItemType.Weapon)
                {
                    WeaponItem weapon = itm.GetComponent<WeaponItem>();

                    weaponsManager.AddWeapon(itm.itemName, weapon.currentMagazine, weapon.totalBullets);

                    Destroy(closestItem.gameObject);
                }
                else
                {
                    Destroy(closestItem.gameObject);
                }

                if (closestItem == null)
                {
                    closestItem = botManager.FindClosestItem(transform.position);
                }

                targetPosition = closestItem.transform.position;
            }
        }

        if (weaponsManager != null)
        {
            // A held weapon sets animator layer 1 to full weight and sets Shot while it fires with
            // rounds in the magazine. Among the manager's children, only the one whose name
            // matches the current weapon stays active.
            if (weaponsManager.currentWeapon != null)
            {
                currentWeapon = weaponsManager.currentWeapon.GetComponent<BotWeapon>();
                bot.currentWeapon = currentWeapon;
                animator.SetLayerWeight(1, 1f);

                if (currentWeapon.shooting && currentWeapon.currentMagazine > 0)
                {
                    animator.SetBool("Shot", true);
                }
                else
                {
                    animator.SetBool("Shot", false);
                }

                foreach (Transform weapon in weaponsManager.transform)
                {
                    if (weapon.name == weaponsManager.currentWeapon.name)
                    {
                        weapon.gameObject.SetActive(true);
                    }
                    else
                    {
                        weapon.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                animator.SetLayerWeight(1, 0f);
            }
        }
        else
        {
            animator.SetLayerWeight(1, 0f);
        }

        // The closest player is looked up again every frame and becomes the target.
        if (armed)
        {
            closestPlayer = botManager.FindClosestPlayer(gameObject, transform.position);

            targetPosition = closestPlayer.transform.position;

            float distance = Vector3.Distance(transform.position, closestPlayer.transform.position);

            // Bands, for example with a range of 40: at 30 the bot crouches with a rate between 2
            // and 4 times rateOfFire, at 15 it walks with 1 to 2 times rateOfFire, and at 8 it
            // runs or walks with exactly rateOfFire.
            if (distance < currentWeapon.range && PlayerOnSight())
            {
                if (distance > currentWeapon.range / 2f)
                {
                    state = State.Crouching;
                    currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire * 2, currentWeapon.rateOfFire * 4);
                }
                else if (distance > currentWeapon.range / 4f)
                {
                    state = State.Walking;
                    currentWeapon.currentRate = Random.Range(currentWeapon.rateOfFire, currentWeapon.rateOfFire * 2);
                }
                else
                {
                    if (headingAngle < 60)
                    {
                        state = State.Running;
                    }
                    else
                    {
                        state = State.Walking;
                    }

                    currentWeapon.currentRate = currentWeapon.rateOfFire;
                }

                currentWeapon.shooting = true;
                shooting = true;

                closestPlayer = botManager.FindClosestPlayer(gameObject, transform.position);
                targetPosition = closestPlayer.transform.position;
            }
            else
            {
                // Out of range or out of sight, firing stops and the bot heads for a point -25 to
                // 24 units around the object tagged Gas, if one exists.
                currentWeapon.shooting = false;
                shooting = false;

                GameObject gas = GameObject.FindGameObjectWithTag("Gas");

                if(gas != null)
                {
                    Vector3 location = gas.transform.position;

                    location.x += Random.Range(-25, 25);
                    location.z += Random.Range(-25, 25);

                    targetPosition = location;
                }
            }
        }

        // Gravity accumulates in moveDirection.y. grounded comes from whether this Move touched
        // something below, and it decides the branch taken on the next frame.
        moveDirection.y -= currentGravity * Time.deltaTime;
        grounded = (controller.Move(moveDirection * Time.deltaTime) & CollisionFlags.Below) != 0;

        // Every third frame the position is clamped to the limit box, headingAngle is recomputed,
        // and armed is refreshed from the weapons manager, so these can lag by up to two frames.
        if (Time.frameCount % 3 == 0)
        {
            Vector3 position = transform.position;
            position = new Vector3(Mathf.Clamp(position.x, -limit.x, limit.x), position.y, Mathf.Clamp(position.z, -limit.y, limit.y));
            transform.position = position;

            headingAngle = Vector3.Angle(moveDirection, lookPosition);

            if (weaponsManager.currentWeapon != null)
            {
                armed = true;
            }
            else
            {
                armed = false;
            }

            if (injured)
            {
                injuredParticle.SetActive(true);
            }
            else
            {
                injuredParticle.SetActive(false);
            }

            AnimationControl();
        }
    }

    /// <summary>
    /// Casts an unlimited-length ray from the bot toward the closest player, using the current
    /// weapon's layer mask. It returns true only when the first hit's root is tagged Player, so any
    /// blocking object counts as no sight.
    /// </summary>
    public bool PlayerOnSight()
    {
        if(closestPlayer != null)
        {
            RaycastHit hit;
            Vector3 direction = closestPlayer.transform.position - transform.position;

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
    /// Casts 0.8 units straight ahead. Hits on Terrain, on Ignore Stuck, on anything under a Player
    /// root or on objects named Asphalt do not count as being stuck.
    /// </summary>
    public bool IsStuck()
    {
        RaycastHit hit;
        Vector3 direction = transform.forward;

        if (Physics.Raycast(transform.position, direction, out hit, 0.8f, layerMask))
        {
            if (hit.transform.tag != "Terrain" && hit.transform.tag != "Ignore Stuck" && hit.transform.root.tag != "Player" && hit.transform.name != "Asphalt")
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
    /// While stuck is true, Update turns toward the random stuck yaw instead of toward the target.
    /// </summary>
    IEnumerator UnStuck(float duration)
    {
        stuck = true;
        yield return new WaitForSeconds(duration);
        stuck = false;
        canRotateIfStuck = true;
    }

    /// <summary>
    /// Fires 6 seconds after the bot first comes within 6 units of an item. It clears its handle
    /// first, then takes the item the same way the within-3-units path does.
    /// </summary>
    IEnumerator CantGetThisItem()
    {
        yield return new WaitForSeconds(6f);
        cantGetThisItem = null;

        if(closestItem != null)
        {
            Item itm = closestItem.GetComponent<Item>();

            if (itm.itemType == Item.ItemType.Gear)
            {
                PickupGear(itm.itemName);
                Destroy(closestItem.gameObject);
            }
            else if (itm.itemType == Item.ItemType.Weapon)
            {
                WeaponItem weapon = itm.GetComponent<WeaponItem>();

                weaponsManager.AddWeapon(itm.itemName, weapon.currentMagazine, weapon.totalBullets);

                Destroy(closestItem.gameObject);
            }
            else
            {
                Destroy(closestItem.gameObject);
            }

            if (closestItem == null)
            {
                closestItem = botManager.FindClosestItem(transform.position);
            }

            targetPosition = closestItem.transform.position;
        }
    }
    /// <summary>
    /// Blocks new strafe directions until duration seconds have passed.
    /// </summary>
    IEnumerator RandomDirection(float duration)
    {
        canChangeDirection = false;

        yield return new WaitForSeconds(duration);

        canChangeDirection = true;
    }

    public float GetLandingHeightPosition(Vector3 position)
    {
        RaycastHit hit;

        // Casts down from height 1000 at the given x and z with no layer mask. It returns the y of
        // the first surface hit, or 0 when nothing lies below.
        if (Physics.Raycast(new Vector3(position.x, 1000f, position.z), -Vector3.up, out hit, Mathf.Infinity))
        {
            return hit.point.y;
        }

        return 0f;
    }
    /// <summary>
    /// Each state sets its own locomotion bools and clears the others. An injured walking bot uses
    /// Injured Walk in place of Walk. Below a speed of 0.5, the run and walk bools are cleared
    /// unless the bot is crouching.
    /// </summary>
    public void AnimationControl()
    {
        if (state == State.Crouching)
        {
            animator.SetBool("Run", false);
            animator.SetBool("Crouch", true);
            animator.SetBool("Walk", false);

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
            if(injured)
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

            if (controller.velocity.magnitude < 0.5 && state != State.Crouching)
            {
                animator.SetBool("Run", false);
                animator.SetBool("Walk", false);
                animator.SetBool("Injured Walk", false);
            }
        }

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
            // Grounded is forced to true while crouching, whatever the controller reports.
            animator.SetBool("Grounded", true);
        }
    }

    /// <summary>
    /// Maps the four armor names to the EquipGear indices 0 to 3. Any other name leaves the gear
    /// unchanged.
    /// </summary>
    public void PickupGear(string itemName)
    {
        if (itemName == "Chestplate")
        {
            bot.EquipGear(0);
        }

        if (itemName == "Heavy Chestplate")
        {
            bot.EquipGear(1);
        }

        if (itemName == "Helmet")
        {
            bot.EquipGear(2);
        }

        if (itemName == "Heavy Helmet")
        {
            bot.EquipGear(3);
        }
    }
}
