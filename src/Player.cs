/*
 * Holds the player's health, gear tiers, medkits and item prefabs, and turns damage into health
 * loss, death and a falling death camera. Damage scales incoming hits by the gear tiers unless
 * they come from gas, and calls Death once health reaches zero or less. CheckGas runs every second
 * from Start and flags the player when its position is outside the manager's gas collider bounds.
 * On even frames Update then starts GasDamage, whose flag lets only one such coroutine wait at a
 * time.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Player : MonoBehaviour
{
    public string username;
    public int health;

    public Weapon currentWeapon;
    public GameObject playerCamera;
    public Camera weaponCamera;
    public GameObject playerWeapons;
    public GameObject deathCamera;
    public int medkitCount;
    public Item[] items;

    public AudioClip pickupSound;

    /// <summary>
    /// x is the chest tier and y the helmet tier; 1 and 2 select the lighter and heavier reduction
    /// in Damage.
    /// </summary>
    public Vector2 gear;

    private string lastDamageUsername;
    private string lastDamageBone;
    private int lastDamageForce;
    private Vector3 lastDamageDirection;

    private GameManager manager;
    private ControlManager control;
    private WeaponsManager weaponsManager;

    private bool gas;
    private bool canGasDamage;

    private GameObject localPlayer;

    private void Start()
    {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
        canGasDamage = true;
        InvokeRepeating("CheckGas", 1, 1);
    }

    // Deal damage to player. //
    public void Damage(int damage, string username, Vector3 sourcePosition)
    {
        float _damage = damage;
        // Gas damage skips both gear reductions and the indicator. The multipliers stack: 50
        // damage with gear (2, 1) becomes 50 × 0.6 × 0.8 = 24.
        if (username != "Gas")
        {
            // Gear damage reduction. //
            if (gear.x == 1)
            {
                _damage *= 0.8f;
            }
            else if (gear.x == 2)
            {
                _damage *= 0.6f;
            }

            if (gear.y == 1)
            {
                _damage *= 0.8f;
            }
            else if (gear.y == 2)
            {
                _damage *= 0.6f;
            }

            // A zero source position shows no direction indicator.
            if (sourcePosition != Vector3.zero)
            {
                Vector3 direction = sourcePosition - transform.root.localPosition;
                manager.ShowDamageIndicator(direction);
            }
        }

        // The scaled value is truncated toward zero, so 9 × 0.8 = 7.2 removes 7 health.
        health -= (int)_damage;
        lastDamageUsername = username;
        manager.DamagePain();

        if (health <= 0)
        {
            Death();
        }
    }

    /// <summary>
    /// Consumes one medkit and adds the amount only while health is under 100; at 100 or more
    /// nothing changes.
    /// </summary>
    public void Medkit(int amount)
    {
        if (health < 100)
        {
            medkitCount--;
            health += amount;
        }
    }

    public void AddMedkit()
    {
        medkitCount++;
    }

    /// <summary>
    /// Spawns a copy of every prefab in items whose name matches, within 0.2 units of this object
    /// on x and z and 0.9 below the root's height.
    /// </summary>
    public void DropItem(string itemName)
    {
        foreach (Item item in items)
        {
            if (item.itemName == itemName)
            {
                GameObject _item = Instantiate(item.gameObject, transform.position, Quaternion.identity);
                _item.transform.position = new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.root.position.y - 0.9f, transform.position.z + Random.Range(-0.2f, 0.2f));
            }
        }
    }

    // Item pickup sound. //
    public void PickupSound()
    {
        AudioSource audio = this.GetComponent<AudioSource>();
        audio.clip = pickupSound;
        audio.pitch = Random.Range(0.8f, 1f);
        audio.volume = 0.8f;
        audio.minDistance = 1;
        audio.maxDistance = 10;
        audio.Play();
    }

    // Player death. //
    public void Death()
    {
        GameObject _camera = Instantiate(deathCamera, playerCamera.transform.position, playerCamera.transform.rotation);
        // The spawned death camera needs a Rigidbody, which gets a forward impulse of 2.
        _camera.GetComponent<Rigidbody>().AddForce(_camera.transform.forward * 2, ForceMode.Impulse);
        // Passes the number of objects tagged "Player" at the moment of death.
        manager.Death(lastDamageUsername, GameObject.FindGameObjectsWithTag("Player").Length);
    }

    // Freeze player controls. //
    public void Unable()
    {
        control.Reset();
        transform.root.GetComponent<Look>().enabled = false;
        transform.root.GetComponent<Movement>().enabled = false;
        transform.root.GetComponent<Player>().enabled = false;
    }

    // Every 2 frames: assign the local player and apply gas damage. //
    private void Update()
    {
        if (Time.frameCount % 2 == 0)
        {
            if (localPlayer == null && manager != null)
            {
                localPlayer = manager.localPlayer;
            }

            if (manager != null && manager.localGas != null)
            {
                if (gas && canGasDamage)
                {
                    StartCoroutine(GasDamage());
                }
            }
        }
    }

    public void CheckGas()
    {
        if (manager.localGas != null)
        {
            // True when outside the gas object's collider bounds, so the player takes damage while
            // standing outside that zone.
            gas = !manager.localGas.GetComponent<Collider>().bounds.Contains(transform.position);
        }
        else
        {
            gas = false;
        }
    }

    // Delay for next gas damage. //
    private IEnumerator GasDamage()
    {
        // Cleared before the wait so Update cannot start a second coroutine during the 0.5 second
        // delay; damage then lands about every half second.
        canGasDamage = false;
        yield return new WaitForSeconds(0.5f);
        Damage(2, "Gas", Vector3.zero);
        canGasDamage = true;
    }
}
