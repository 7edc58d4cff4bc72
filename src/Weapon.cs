/*
 * Drives one first-person gun from the player's input each frame. It eases the model and camera
 * between hip and aimed poses, fires physics bullets with spread, kicks the view and the model,
 * plays sounds, ejects shells and runs the reload. Update reads control.aiming and
 * control.actionPressed from the ControlManager on the object tagged Manager. It talks to
 * GameManager for the crosshair and the attachments button, and to the root's Player, Look and
 * PlayerCamera. canShoot, currentMagazine and reloading gate firing, and the NextShoot and Reload
 * coroutines change them. WeaponsManager writes the ammo fields and reads shooting and reloading
 * before it switches weapons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{

    public enum WeaponType { automatic, semiAutomatic, shotgun };
    public WeaponType type;

    //Physics
    public float range;
    /// <summary>
    /// Seconds of cooldown after each trigger pull; NextShoot keeps canShoot false for this long.
    /// </summary>
    public float rateOfFire;
    /// <summary>
    /// Copied onto each spawned Bullet by ShotPhysics, together with force; a shotgun blast gives
    /// them to all 12 pellets.
    /// </summary>
    public int damage;
    public int force;

    //AudioClips
    public AudioClip shotSound, silencedShotSound;

    //LayerMask
    public LayerMask layer;

    //Bullet Holes
    public GameObject bulletHole, dirtBulletHole, concreteBulletHole, metalBulletHole, blood;

    //Recoil Weapon 

    public Vector2 recoil;
    /// <summary>
    /// Maximum random offset added to each of the x, y and z components of the forward direction,
    /// rolled separately for every bullet.
    /// </summary>
    public float spread;

    //Magazine

    public int magazineSize;
    /// <summary>
    /// Rounds ready to fire. Firing needs at least 1, and each trigger pull takes exactly one,
    /// including a full shotgun blast.
    /// </summary>
    public int currentMagazine;

    /// <summary>
    /// Reserve ammo outside the magazine. Reload draws from it, and auto-reload starts only while
    /// it is at least 1.
    /// </summary>
    public int totalBullets;

    //Reload

    public float reloadTime;
    public AudioClip reloadSound;

    //Recoil

    public Vector2 recoilFactor;

    /// <summary>
    /// Divisor on the vertical model kick: the drop is recoilFactor.y / (100 * this) from the hip,
    /// or / (200 * this) when aiming through an optic, so it must not be zero.
    /// </summary>
    public float recoilHeightCorrectionFactor;

    //Muzzle Flash

    public MeshRenderer muzzleFlash;

    //Aiming Point

    public Transform weapon;
    /// <summary>
    /// The model eases to aimPosition when aiming without an optic, and to attachmentsAimPosition
    /// with any optic, except for the scoped Sniper Rifle.
    /// </summary>
    public Vector3 aimPosition, attachmentsAimPosition;

    /// <summary>
    /// aimFov is the target of the player camera's FOV while aiming. fixedFov is passed to
    /// PlayerCamera.SetFov when aiming without an ACOG or scope. aimDamping scales every aim ease
    /// per second.
    /// </summary>
    public float aimFov, fixedFov, aimDamping;

    //Weapon Animator

    public Animator weaponAnimator;

    //Bullet Tracer

    public GameObject bulletTracer;

    //Iron Sights 

    public GameObject ironSights;

    //Silencer

    public GameObject silencer;

    //Attachments Preset

    public GameObject acogSight, scopeSight, redDotSight, holographicSight;

    //Bullet

    public GameObject bullet;
    /// <summary>
    /// Multiplies the spread direction to give the impulse applied to each spawned bullet's
    /// Rigidbody.
    /// </summary>
    public float bulletSpeed;

    //Shell Ejection

    public GameObject emptyShell;
    public Transform shellEjectionPort;
    /// <summary>
    /// Size of the upward impulse on each shell; ten times this value bounds the random spin
    /// torque.
    /// </summary>
    public float shellEjectForce;

    //Crosshair

    public Vector2 crosshairRange;
    /// <summary>
    /// Added to the crosshair spread once per bullet spawned, so a shotgun blast adds it 12 times.
    /// </summary>
    public float crosshairFactor;

    //Shooting and Reloading

    public bool shooting, reloading;

    /// <summary>
    /// Turns on the attachments button, the optic-specific aim poses and FOVs, and the silencer's
    /// effect on flash and sound.
    /// </summary>
    public bool attachments;

    /// <summary>
    /// Fire cooldown flag: false from a shot until the rateOfFire wait in NextShoot ends; Reload
    /// and OnEnable also set it true.
    /// </summary>
    bool canShoot;

    RaycastHit hit;

    /// <summary>
    /// Recoil passed to Look on each shot: recoil from the hip, aimRecoil while aiming.
    /// </summary>
    Vector2 currentRecoil;

    /// <summary>
    /// Half of recoil, fixed in Start; for example, recoil (2, 4) gives (1, 2).
    /// </summary>
    Vector2 aimRecoil;

    Camera weaponCamera;

    /// <summary>
    /// Weapon camera FOV read in Start; the player camera eases back to it on every frame that is
    /// not aimed.
    /// </summary>
    float defaultFov;

    GameManager manager;
    ControlManager control;

    /// <summary>
    /// Look sensitivity read in Start and written back on every frame the player is not aiming.
    /// </summary>
    float defaultSensitivity;

    Camera playerCamera;

    void Awake()
    {
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
    }

    /// <summary>
    /// Start runs once, before the first Update of the weapon's first activation. Later activations
    /// go through OnEnable, which repeats the UI and camera setup but leaves ammo and recoil alone.
    /// </summary>
    void Start()
    {
        canShoot = true;
        reloading = false;
        shooting = false;

        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
        weaponCamera = transform.root.GetComponent<Player>().weaponCamera.GetComponent<Camera>();
        playerCamera = transform.root.GetComponent<Player>().playerCamera.GetComponent<Camera>();

        playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, 0);
        defaultFov = weaponCamera.fieldOfView;

        // The magazine starts full on the weapon's first Start.
        currentMagazine = magazineSize;

        currentRecoil = recoil;
        aimRecoil = recoil / 2;

        defaultSensitivity = transform.root.GetComponent<Look>().sensitivity;

        // Starting unaimed makes the first Update ease toward the hip pose and default FOV.
        control.aiming = false;

        if (attachments)
        {
            manager.ShowAttachmentsButton();
        }

        else
        {
            manager.HideAttachmentsButton();
        }

        // Each weapon sets its own crosshair radius limits; OnEnable sets them again on every
        // switch.
        manager.crosshair.SetRadiusRange(crosshairRange);
        StartCoroutine(Deploy());
    }

    /// <summary>
    /// OnEnable runs again each time WeaponsManager turns this weapon back on, so it refreshes the
    /// UI, resets aiming, ends a fire cooldown cut off by the switch and plays the deploy
    /// animation.
    /// </summary>
    void OnEnable()
    {
        canShoot = true;
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();

        control.aiming = false;

        if (attachments)
        {
            manager.ShowAttachmentsButton();
        }

        else
        {
            manager.HideAttachmentsButton();
        }

        manager.crosshair.SetRadiusRange(crosshairRange);

        playerCamera = transform.root.GetComponent<Player>().playerCamera.GetComponent<Camera>();
        playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, 0);
        StartCoroutine(Deploy());
    }

    /// <summary>
    /// Holds the animator's Deploy flag true for 0.5 s so the draw animation can start, then clears
    /// it; Start and OnEnable both run it.
    /// </summary>
    IEnumerator Deploy()
    {
        weaponAnimator.SetBool("Deploy", true);
        yield return new WaitForSeconds(0.5f);
        weaponAnimator.SetBool("Deploy", false);
    }

    /// <summary>
    /// Each frame it first eases the aim pose and FOV, then either fires or recovers from the kick,
    /// and last sets shooting for WeaponsManager.
    /// </summary>
    void Update()
    {
        //Aiming

        if (control.aiming)
        {
            // Without attachments, optics have no effect on the aim pose or FOV.
            if (attachments)
            {
                //Weapon position
                if (acogSight.activeInHierarchy || redDotSight.activeInHierarchy || scopeSight.activeInHierarchy || holographicSight.activeInHierarchy)
                {
                    // Only the object named exactly "Sniper Rifle", with its scope on, uses this
                    // fixed local pose instead of attachmentsAimPosition.
                    if (gameObject.name == "Sniper Rifle" && scopeSight.activeInHierarchy)
                    {
                        // The lerp factor is the share of the remaining distance covered this
                        // frame: aimDamping 10 at 60 fps gives about 0.17, and any value at or
                        // above 1 is clamped to an instant snap.
                        weapon.localPosition = Vector3.Lerp(weapon.localPosition, new Vector3(-0.0488f, 0.0373f, -0.05f), aimDamping * Time.deltaTime);
                    }

                    else
                    {
                        weapon.localPosition = Vector3.Lerp(weapon.localPosition, attachmentsAimPosition, aimDamping * Time.deltaTime);
                    }
                }

                else
                {
                    weapon.localPosition = Vector3.Lerp(weapon.localPosition, aimPosition, aimDamping * Time.deltaTime);
                }

                //Weapon Camera Fov
                if (acogSight.activeInHierarchy)
                {
                    // The ACOG passes 20 and the scope passes 10 to SetFov; a red dot, a
                    // holographic sight or no optic passes fixedFov.
                    playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, 20);
                }

                else if (scopeSight.activeInHierarchy)
                {
                    playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, 10);
                }

                else
                {
                    playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, fixedFov);
                }
            }

            else
            {
                //Weapon position
                weapon.localPosition = Vector3.Lerp(weapon.localPosition, aimPosition, aimDamping * Time.deltaTime);

                //Weapon Camera Fov
                playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, fixedFov);
            }

            // The player camera's FOV eases toward aimFov at the same rate as the model.
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, aimFov, aimDamping * Time.deltaTime);

            currentRecoil = aimRecoil;
        }

        else
        {
            //Weapon position & Fov
            weapon.localPosition = Vector3.Lerp(weapon.localPosition, Vector3.zero, aimDamping * Time.deltaTime);
            playerCamera.fieldOfView = Mathf.Lerp(playerCamera.fieldOfView, defaultFov, aimDamping * Time.deltaTime);

            playerCamera.GetComponent<PlayerCamera>().SetFov(playerCamera.fieldOfView, 0);

            // Sensitivity is written back on every frame that is not aimed.
            transform.root.GetComponent<Look>().sensitivity = defaultSensitivity;

            currentRecoil = recoil;
        }

        // Iron sights are hidden whenever an optic is active. The four optic fields are read here
        // and when firing without null checks, so each must be assigned.
        if (ironSights != null)
        {
            if (acogSight.activeInHierarchy || redDotSight.activeInHierarchy || scopeSight.activeInHierarchy || holographicSight.activeInHierarchy)
            {
                ironSights.SetActive(false);
            }

            else
            {
                ironSights.SetActive(true);
            }
        }

        // The weapon camera copies the player camera's FOV each frame so the model zooms with the
        // view.
        weaponCamera.fieldOfView = playerCamera.fieldOfView;

        //Shooting and physics

        if (control.actionPressed && canShoot && currentMagazine >= 1)
        {
            if (type == WeaponType.automatic || type == WeaponType.semiAutomatic)
            {
                ShotPhysics();
                StartCoroutine(NextShoot());
                transform.root.GetComponent<Look>().Recoil(currentRecoil.y, 0);
                transform.root.GetComponent<Look>().Recoil(Random.Range(-currentRecoil.x, currentRecoil.x), 1);

                currentMagazine--;

                // Any active sight takes this branch only while aiming.
                if ((acogSight.activeInHierarchy || redDotSight.activeInHierarchy || scopeSight.activeInHierarchy || holographicSight.activeInHierarchy) && control.aiming)
                {
                    // At 60 fps, 80 * deltaTime is about 1.33, which Lerp clamps to 1, so the
                    // model snaps to the kick pose. With recoilFactor.y 2 and a correction of 1,
                    // it drops 0.01 here against 0.02 from the hip, and it moves back by
                    // recoilFactor.x.
                    transform.GetChild(0).transform.localPosition = Vector3.Lerp(transform.GetChild(0).transform.localPosition, new Vector3(0, -recoilFactor.y / (200 * recoilHeightCorrectionFactor), -recoilFactor.x), 80 * Time.deltaTime);
                }

                else
                {
                    transform.GetChild(0).transform.localPosition = Vector3.Lerp(transform.GetChild(0).transform.localPosition, new Vector3(0, -recoilFactor.y / (100 * recoilHeightCorrectionFactor), -recoilFactor.x), 80 * Time.deltaTime);
                }

                // Pitches the model up by twice recoilFactor.y and yaws it at random by up to a
                // quarter of recoilFactor.y either way.
                transform.GetChild(0).transform.localRotation = Quaternion.Lerp(transform.GetChild(0).transform.localRotation, Quaternion.Euler(-recoilFactor.y * 2, Random.Range(-recoilFactor.y, recoilFactor.y) / 4, 0f), 40 * Time.deltaTime);

                // The muzzle flash shows on every shot unless an attached silencer is active; a
                // random roll varies how it looks.
                if (attachments)
                {
                    if (silencer != null)
                    {
                        if (!silencer.activeInHierarchy && muzzleFlash != null)
                        {
                            muzzleFlash.enabled = true;

                            muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
                        }
                    }

                    else if (muzzleFlash != null)
                    {
                        muzzleFlash.enabled = true;

                        muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
                    }
                }

                else
                {
                    if (muzzleFlash != null)
                    {
                        muzzleFlash.enabled = true;

                        muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
                    }
                }

                // Weapons without an emptyShell prefab skip ejection; automatic and semi-automatic
                // shells are ejected at once.
                if (emptyShell != null)
                {
                    StartCoroutine(EjectShell(0));
                }
            }

            if (type == WeaponType.shotgun)
            {
                // One blast spawns 12 pellets, each with its own spread and crosshair growth, but
                // it uses one round and one cooldown.
                for (int x = 0; x < 12; x++)
                {
                    ShotPhysics();
                }

                StartCoroutine(NextShoot());
                transform.root.GetComponent<Look>().Recoil(currentRecoil.y, 0);
                transform.root.GetComponent<Look>().Recoil(Random.Range(-currentRecoil.x, currentRecoil.x), 1);

                currentMagazine--;

                // The shotgun always uses the hip kick, even when aiming through an optic.
                transform.GetChild(0).transform.localPosition = Vector3.Lerp(transform.GetChild(0).transform.localPosition, new Vector3(0, -recoilFactor.y / (100 * recoilHeightCorrectionFactor), -recoilFactor.x), 80 * Time.deltaTime);
                transform.GetChild(0).transform.localRotation = Quaternion.Lerp(transform.GetChild(0).transform.localRotation, Quaternion.Euler(-recoilFactor.y * 2, Random.Range(-recoilFactor.y, recoilFactor.y) / 4, 0f), 40 * Time.deltaTime);

                if (muzzleFlash != null)
                {
                    muzzleFlash.enabled = true;

                    muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
                }

                if (emptyShell != null)
                {
                    // The shotgun shell is ejected 0.6 s after the shot.
                    StartCoroutine(EjectShell(0.6f));
                }
            }

            // The silenced clip plays only with attachments enabled and a silencer that exists and
            // is active; every other case plays the normal shot.
            if (attachments)
            {
                if (silencer != null)
                {
                    if (silencer.activeInHierarchy)
                    {
                        SilencedShotSound();
                    }

                    else
                    {
                        LocalShotSound();
                    }
                }
                else
                {
                    LocalShotSound();
                }
            }

            else
            {
                LocalShotSound();
            }

            // A reload starts on its own once the last round is fired, if reserve ammo remains and
            // no reload is running.
            if (currentMagazine <= 0 && !reloading && totalBullets >= 1)
            {
                StartCoroutine(Reload());
            }
        }

        else
        {
            // On frames without a shot, including cooldown frames, the model eases back to rest at
            // 6 per second and the flash is hidden, so the flash lasts only until the next frame
            // without a shot.
            transform.GetChild(0).transform.localPosition = Vector3.Lerp(transform.GetChild(0).transform.localPosition, Vector3.zero, 6 * Time.deltaTime);
            transform.GetChild(0).transform.localRotation = Quaternion.Lerp(transform.GetChild(0).transform.localRotation, Quaternion.identity, 6 * Time.deltaTime);

            if (muzzleFlash != null)
            {
                muzzleFlash.enabled = false;
            }
        }

        // shooting ignores canShoot, so it stays true through the cooldown while the trigger is
        // held, which keeps WeaponsManager from switching.
        if (control.actionPressed && currentMagazine >= 1)
        {
            shooting = true;
        }

        else
        {
            shooting = false;
        }
    }

    /// <summary>
    /// Spawns one bullet at the weapon's position and rotation and pushes it with an impulse along
    /// forward plus random spread; the bullet prefab needs Rigidbody and Bullet components.
    /// </summary>
    void ShotPhysics()
    {
        Vector3 bulletDirection = transform.forward;
        bulletDirection.x += Random.Range(-spread, spread);
        bulletDirection.y += Random.Range(-spread, spread);
        bulletDirection.z += Random.Range(-spread, spread);

        GameObject spawnedBullet = Instantiate(bullet, transform.position, transform.rotation);
        spawnedBullet.GetComponent<Rigidbody>().AddForce(bulletDirection * bulletSpeed, ForceMode.Impulse);
        spawnedBullet.GetComponent<Bullet>().damage = damage;
        spawnedBullet.GetComponent<Bullet>().force = force;

        // The crosshair widens once per bullet.
        manager.crosshair.AddSpread(crosshairFactor);
    }

    /// <summary>
    /// After the delay it spawns a shell at the port, pushes it along the port's up axis with a
    /// random spin, and destroys it after 6 s.
    /// </summary>
    IEnumerator EjectShell(float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject shell = Instantiate(emptyShell, shellEjectionPort.position, shellEjectionPort.rotation);
        // The port's tilt is rolled again after the shell is placed but before the push, so the
        // push uses the new tilt while the spawn rotation used the previous one.
        shellEjectionPort.localRotation = Quaternion.Euler(0, 0, Random.Range(-40, -60));
        shell.transform.Rotate(Random.Range(-60, 60), Random.Range(-60, 60), 0);

        shell.GetComponent<Rigidbody>().AddForce(shellEjectionPort.up * shellEjectForce, ForceMode.Impulse);
        shell.GetComponent<Rigidbody>().AddTorque(shell.transform.right * Random.Range(-shellEjectForce * 10, shellEjectForce * 10), ForceMode.Impulse);

        Destroy(shell, 6);
    }

    /// <summary>
    /// Every sound shares the weapon's one AudioSource, so each Play cuts off the clip before it.
    /// The pitch is rolled between 0.9 and 1, and the shot is audible out to 300 units.
    /// </summary>
    void LocalShotSound()
    {
        AudioSource audio = GetComponent<AudioSource>();

        audio.clip = shotSound;
        audio.pitch = Random.Range(0.9f, 1f);
        audio.minDistance = 1f;
        audio.maxDistance = 300f;
        audio.Play();
    }

    /// <summary>
    /// Works like LocalShotSound with the silenced clip, but is audible only out to 50 units.
    /// </summary>
    void SilencedShotSound()
    {
        AudioSource audio = GetComponent<AudioSource>();

        audio.clip = silencedShotSound;
        audio.pitch = Random.Range(0.9f, 1f);
        audio.minDistance = 1f;
        audio.maxDistance = 50f;
        audio.Play();
    }

    /// <summary>
    /// The reload clip is audible out to 10 units.
    /// </summary>
    void ReloadSound()
    {
        AudioSource audio = GetComponent<AudioSource>();

        audio.clip = reloadSound;
        audio.minDistance = 1f;
        audio.maxDistance = 10f;
        audio.Play();
    }

    void BulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject localBulletHole = Instantiate(bulletHole, position, rotation);
        localBulletHole.transform.localScale = localBulletHole.transform.localScale * Random.Range(0.8f, 1.2f);
        localBulletHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(localBulletHole, 5);
    }

    void DirtBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject localDirtBulletHole = Instantiate(dirtBulletHole, position, rotation);
        localDirtBulletHole.transform.localScale = localDirtBulletHole.transform.localScale * Random.Range(1f, 2f);
        localDirtBulletHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(localDirtBulletHole, 5);
    }

    void ConcreteBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject localConcreteBulletHole = Instantiate(concreteBulletHole, position, rotation);
        localConcreteBulletHole.transform.localScale = localConcreteBulletHole.transform.localScale * Random.Range(1f, 2f);
        localConcreteBulletHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(localConcreteBulletHole, 5);
    }

    void MetalBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject localMetalBulletHole = Instantiate(metalBulletHole, position, rotation);
        localMetalBulletHole.transform.localScale = localMetalBulletHole.transform.localScale * Random.Range(0.8f, 1.2f);
        localMetalBulletHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(localMetalBulletHole, 5);
    }

    void Blood(Vector3 position, Quaternion rotation)
    {
        GameObject localBlood = Instantiate(blood, position, rotation);
        Destroy(localBlood, 1);
    }

    /// <summary>
    /// Blocks firing for rateOfFire seconds; Update starts one for each trigger pull.
    /// </summary>
    IEnumerator NextShoot()
    {
        canShoot = false;
        yield return new WaitForSeconds(rateOfFire);
        canShoot = true;
    }

    /// <summary>
    /// Toggles by exact name. Choosing an optic that is off turns it on and the other three off, so
    /// at most one optic is active, and choosing the active optic removes it. "Silencer" toggles on
    /// its own and is ignored when the weapon has none; any other name does nothing.
    /// </summary>
    public void Attachment(string attachmentName)
    {
        if (attachmentName == "Acog")
        {
            if (acogSight.activeInHierarchy)
            {
                acogSight.SetActive(false);
            }

            else
            {
                acogSight.SetActive(true);
                scopeSight.SetActive(false);
                redDotSight.SetActive(false);
                holographicSight.SetActive(false);
            }
        }

        if (attachmentName == "Scope")
        {
            if (scopeSight.activeInHierarchy)
            {
                scopeSight.SetActive(false);
            }

            else
            {
                acogSight.SetActive(false);
                scopeSight.SetActive(true);
                redDotSight.SetActive(false);
                holographicSight.SetActive(false);
            }
        }

        if (attachmentName == "Red Dot")
        {
            if (redDotSight.activeInHierarchy)
            {
                redDotSight.SetActive(false);
            }

            else
            {
                acogSight.SetActive(false);
                scopeSight.SetActive(false);
                redDotSight.SetActive(true);
                holographicSight.SetActive(false);
            }
        }

        if (attachmentName == "Holographic")
        {
            if (holographicSight.activeInHierarchy)
            {
                holographicSight.SetActive(false);
            }

            else
            {
                acogSight.SetActive(false);
                scopeSight.SetActive(false);
                redDotSight.SetActive(false);
                holographicSight.SetActive(true);
            }
        }

        if (attachmentName == "Silencer" && silencer != null)
        {
            if (silencer.activeInHierarchy)
            {
                silencer.SetActive(false);
            }

            else
            {
                silencer.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Empties the magazine into the reserve at once, plays the reload sound after 0.6 s, and
    /// refills from the reserve once reloadTime has passed in total; it must be run with
    /// StartCoroutine. With magazineSize 30, 12 loaded and 50 in reserve, the counts go to 0 and
    /// 62, then to 30 and 32. With 5 loaded and 15 in reserve, they go to 0 and 20, then to 20 and
    /// 0.
    /// </summary>
    public IEnumerator Reload()
    {
        reloading = true;
        //Weapon Mesh Position
        weaponAnimator.SetBool("Reload", true);


        totalBullets = totalBullets + currentMagazine;
        currentMagazine = 0;

        yield return new WaitForSeconds(0.6f);
        ReloadSound();

        yield return new WaitForSeconds(reloadTime - 0.6f);

        reloading = false;
        canShoot = true;

        //Weapon Mesh Position
        weaponAnimator.SetBool("Reload", false);

        if (totalBullets < magazineSize)
        {
            currentMagazine = totalBullets;
            totalBullets = 0;
        }

        else
        {
            currentMagazine = magazineSize;
            totalBullets = totalBullets - magazineSize;
        }
    }
}
