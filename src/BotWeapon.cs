/*
 * Fires a bot's weapon from Update whenever its shooting flag is set, with cooldown, magazine and
 * reload handled by coroutines. Each shot casts a randomly offset ray that pushes rigidbodies,
 * damages a Player or Bot under a Player-tagged root, or leaves a surface decal, then spawns a
 * tracer. canShoot gates firing: NextShoot clears it for currentRate seconds after each shot, and
 * Reload sets it again after refilling. The bot controller sets shooting and currentRate, while
 * the ammo counts change only here.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotWeapon : MonoBehaviour
{
    /// <summary>
    /// automatic and semiAutomatic fire the same way here, one ray per shot; shotgun fires eight
    /// rays per round.
    /// </summary>
    public enum weaponType { automatic, semiAutomatic, shotgun };

    // Weapon Settings
    public weaponType type;
    public float range;
    public float rateOfFire;
    /// <summary>
    /// Seconds between shots, used by NextShoot; the bot controller sets it from rateOfFire.
    /// </summary>
    public float currentRate;
    public int damage;
    public int force;

    public AudioClip shotSound;

    public LayerMask layer;
    public GameObject bulletHole;
    public GameObject dirtBulletHole;
    public GameObject concreteBulletHole;
    public GameObject metalBulletHole;
    public GameObject blood;

    /// <summary>
    /// Largest random offset added to each axis of the forward direction, per ray.
    /// </summary>
    public float spread;

    public int magazineSize;
    public int currentMagazine;
    public int totalBullets;
    public float reloadTime;

    public AudioClip reloadSound;

    public MeshRenderer muzzleFlash;
    public GameObject bulletTracer;
    public Transform bulletSpawn;

    public bool shooting;
    public bool reloading;

    /// <summary>
    /// Cleared for the cooldown after each shot and set again when the cooldown or a reload ends.
    /// </summary>
    bool canShoot;

    /// <summary>
    /// Reused by every Shot call.
    /// </summary>
    RaycastHit hit;

    GameManager manager;

    void Start()
    {
        canShoot = true;
        reloading = false;
        shooting = false;
        // GameManager supplies the local player's position, which ShotSound uses to muffle distant
        // shots.
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        currentMagazine = magazineSize;
    }

    void Update()
    {
        // A shot needs the fire flag, an ended cooldown and at least one round. Each firing frame
        // uses one round whatever the type.
        if (shooting && canShoot && currentMagazine >= 1)
        {
            if (type == weaponType.automatic || type == weaponType.semiAutomatic)
            {
                Shot();
                StartCoroutine(NextShoot(currentRate));

                currentMagazine -= 1;
                muzzleFlash.enabled = true;
                muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
            }

            if (type == weaponType.shotgun)
            {
                // The eight pellets each get their own spread and damage but cost one round and
                // one cooldown.
                for (int i = 0; i < 8; i++)
                {
                    Shot();
                }

                StartCoroutine(NextShoot(currentRate));

                currentMagazine -= 1;
                muzzleFlash.enabled = true;
                muzzleFlash.transform.Rotate(0, 0, Random.Range(-180, 180));
            }
            
            // Emptying the magazine starts one reload, and the reloading flag blocks a second.
            // currentMagazine stays 0 until the reload ends, so nothing fires meanwhile.
            if (currentMagazine <= 0 && !reloading)
            {
                StartCoroutine(Reload());
            }

            // The object named As Val uses the quieter suppressed sound.
            if (name == "As Val")
            {
                SuppressedShotSound();
            }
            else
            {
                ShotSound();
            }
            
        }
        else
        {
            // The flash is hidden on any frame that does not fire.
            muzzleFlash.enabled = false;
        }
    }

    /// <summary>
    /// Adds up to ±spread to each axis of the spawn point's forward vector, casts a ray of length
    /// range against layer and reacts to the first hit.
    /// </summary>
    void Shot()
    {
        Vector3 direction = bulletSpawn.forward;
        direction.x += Random.Range(-spread, spread);
        direction.y += Random.Range(-spread, spread);
        direction.z += Random.Range(-spread, spread);

        if (Physics.Raycast(transform.position, direction, out hit, range, layer))
        {
            // Any hit rigidbody gets an impulse of force along the shot direction.
            if (hit.transform.GetComponent<Rigidbody>())
            {
                hit.transform.GetComponent<Rigidbody>().AddForce(direction * force, ForceMode.Impulse);
            }

            // Damage applies only to a hierarchy under a Player-tagged root other than the
            // shooter's own root.
            if (hit.transform.root.tag == "Player" && hit.transform.root.gameObject != transform.root.gameObject)
            {
                Bot bot = null;
                Player player = null;

                if (hit.transform.root.GetComponent<Bot>())
                {
                    bot = hit.transform.root.GetComponent<Bot>();
                }
                else if (hit.transform.root.GetComponent<Player>())
                {
                    player = hit.transform.root.GetComponent<Player>();
                }

                Blood(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));

                // A human Player takes the flat damage, credited with the shooting bot's username
                // and position; the hit is skipped once health is 0 or below.
                if (player != null)
                {
                    if (player.health > 0)
                    {
                        hit.transform.root.GetComponent<Player>().Damage(damage, transform.root.GetComponent<Bot>().username, transform.root.position);
                    }
                }
                else if (bot != null)
                {
                    if (bot.health > 0)
                    {
                        int hitDamage = 0;
                        string limb = hit.transform.name;
                        bool fall = false;

                        // Bots take damage by the name of the part hit. With damage 40, a head hit
                        // deals 40 with a heavy helmet, 48 with a helmet and 80 bare. A Spine or
                        // Middle Spine hit deals 20, 33 (40 / 1.2 truncated) or 40 depending on
                        // chest armour, and any other part deals 20.
                        if (hit.transform.name == "Head")
                        {
                            if (bot.heavyHelmet.activeInHierarchy)
                            {
                                hitDamage = damage;
                            }
                            else if (bot.helmet.activeInHierarchy)
                            {
                                hitDamage = (int)(damage * 1.2f);
                            }
                            else
                            {
                                hitDamage = damage * 2;
                            }
                        }
                        else if (hit.transform.name == "Spine" || hit.transform.name == "Middle Spine")
                        {
                            if (bot.heavyChestPlate.activeInHierarchy)
                            {
                                hitDamage = damage / 2;
                            }
                            else if (bot.chestPlate.activeInHierarchy)
                            {
                                hitDamage = (int)(damage / 1.2f);
                            }
                            else
                            {
                                hitDamage = damage;
                            }
                        }
                        else
                        {
                            hitDamage = damage / 2;
                        }

                        // Leg or Knee hits knock the bot down only for weapons with damage over
                        // 30. The limb name, direction and force are passed on with the damage.
                        if (hit.transform.name.Contains("Leg") || hit.transform.name.Contains("Knee"))
                        {
                            if (damage > 30)
                            {
                                fall = true;
                            }
                            else
                            {
                                fall = false;
                            }
                        }

                        hit.transform.root.GetComponent<Bot>().Damage(hitDamage, limb, direction, force, fall);
                    }
                }
            }
            else if (hit.transform.tag == "Terrain")
            {
                // Surface tags pick the decal, and any other tag gets the generic hole.
                DirtBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
            }
            else if (hit.transform.tag == "Concrete")
            {
                ConcreteBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
            }
            else if (hit.transform.tag == "Metal")
            {
                MetalBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
            }
            else
            {
                BulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
            }
        }

        // The tracer is spawned whether or not the ray hit anything.
        ShotTracer(direction);
    }

    /// <summary>
    /// Muffles the shot by its distance to the local player. The cutoff goes from 6000 Hz at 1 unit
    /// to 600 Hz at 300 units and beyond, as Mathf.Lerp clamps t. For example, 150.5 units gives t
    /// = 0.5 and 3300 Hz.
    /// </summary>
    void ShotSound()
    {
        AudioSource audio = GetComponent<AudioSource>();
        AudioLowPassFilter lowPass = GetComponent<AudioLowPassFilter>();
        lowPass.enabled = true;
        audio.clip = shotSound;
        audio.pitch = Random.Range(0.9f, 1.0f);
        audio.minDistance = 1f;
        audio.maxDistance = 300f;
        float distance = Vector3.Distance(manager.localPlayer.transform.position, transform.position);
        float farCutoff = 600.0f;
        float nearCutoff = 6000.0f;
        lowPass.cutoffFrequency = Mathf.Clamp(lowPass.cutoffFrequency, nearCutoff, farCutoff);
        float t = (distance - audio.minDistance) / (audio.maxDistance - audio.minDistance);
        lowPass.cutoffFrequency = Mathf.Lerp(nearCutoff, farCutoff, t);
        audio.Play();
    }

    /// <summary>
    /// Fixed 6000 Hz cutoff and a 100-unit audible range, with no distance muffling.
    /// </summary>
    void SuppressedShotSound()
    {
        AudioSource audio = GetComponent<AudioSource>();
        AudioLowPassFilter lowPass = GetComponent<AudioLowPassFilter>();
        lowPass.enabled = true;
        audio.clip = shotSound;
        audio.pitch = Random.Range(0.9f, 1.0f);
        audio.minDistance = 1f;
        audio.maxDistance = 100f;
        lowPass.cutoffFrequency = 6000;
        audio.Play();
    }

    /// <summary>
    /// The tracer starts at the muzzle flash and is given the jittered shot direction.
    /// </summary>
    void ShotTracer(Vector3 direction)
    {
        GameObject tracer = Instantiate(bulletTracer, muzzleFlash.transform.position, muzzleFlash.transform.rotation);
        tracer.GetComponent<BulletTracer>().direction = direction;
    }

    /// <summary>
    /// Unfiltered and audible within 10 units. It shares the AudioSource with the shot sounds, so
    /// playing it replaces whatever clip was playing.
    /// </summary>
    void ReloadSound()
    {
        AudioSource audio = GetComponent<AudioSource>();
        AudioLowPassFilter lowPass = GetComponent<AudioLowPassFilter>();
        lowPass.enabled = false;
        audio.clip = reloadSound;
        audio.minDistance = 1f;
        audio.maxDistance = 10f;
        audio.Play();
    }

    /// <summary>
    /// Decals turn their up axis to the surface normal, then get a random spin around it and a
    /// random size, and are destroyed after 5 seconds.
    /// </summary>
    void BulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject hole = Instantiate(bulletHole, position, rotation);
        hole.transform.localScale *= Random.Range(0.8f, 1.2f);
        hole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(hole, 5);
    }

    /// <summary>
    /// Dirt and concrete holes scale 1 to 2 times, larger than the generic and metal ones at 0.8 to
    /// 1.2.
    /// </summary>
    void DirtBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject dirtHole = Instantiate(dirtBulletHole, position, rotation);
        dirtHole.transform.localScale *= Random.Range(1.0f, 2.0f);
        dirtHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(dirtHole, 5);
    }

    void ConcreteBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject concreteHole = Instantiate(concreteBulletHole, position, rotation);
        concreteHole.transform.localScale *= Random.Range(1.0f, 2.0f);
        concreteHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(concreteHole, 5);
    }

    void MetalBulletHole(Vector3 position, Quaternion rotation)
    {
        GameObject metalHole = Instantiate(metalBulletHole, position, rotation);
        metalHole.transform.localScale *= Random.Range(0.8f, 1.2f);
        metalHole.transform.Rotate(0, Random.Range(-180, 180), 0);
        Destroy(metalHole, 5);
    }

    /// <summary>
    /// The blood effect lasts 1 second.
    /// </summary>
    void Blood(Vector3 position, Quaternion rotation)
    {
        GameObject bl = Instantiate(blood, position, rotation);
        Destroy(bl, 1);
    }

    /// <summary>
    /// Blocks firing for rate seconds. With rateOfFire 0.1 in the 2-to-4 band, shots come 0.2 to
    /// 0.4 seconds apart.
    /// </summary>
    IEnumerator NextShoot(float rate)
    {
        canShoot = false;
        yield return new WaitForSeconds(rate);
        canShoot = true;
    }

    /// <summary>
    /// Empties the magazine at once so nothing fires during reloadTime, then refills to
    /// magazineSize and sets canShoot again.
    /// </summary>
    public IEnumerator Reload()
    {
        reloading = true;

        ReloadSound();

        currentMagazine = 0;

        yield return new WaitForSeconds(reloadTime);

        reloading = false;
        canShoot = true;

        currentMagazine = magazineSize;
    }
}
