/*
 * Runs a bot's health, armor, injury display, gas damage and death. CheckGas runs once a second
 * and sets gas while the bot stands outside the bounds of the manager's localGas collider. Update
 * then starts GasDamage, which deals 2 damage after half a second. The hit that first takes health
 * to zero or below spawns a timed corpse, and Death drops the held weapon and the visible armor
 * before destroying the bot. EquipGear switches armor pieces, and Update swaps the mesh material
 * and particle to match the injured flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Bot : MonoBehaviour
{
    public string username;
    public int health;

    public bool geared;
    public bool injured;
    public BotWeapon currentWeapon;
    public GameObject playerWeapons;

    public int medkitCount;

    public Item[] items;
    public GameObject deadReplacement;
    public GameObject chestPlate;
    public GameObject heavyChestPlate;
    public GameObject helmet;
    public GameObject heavyHelmet;
    public GameObject injuredParticle;
    public Renderer characterMesh;
    public Material defaultMaterial;
    public Material injuredMaterial;

    GameManager manager;
    BotController controller;
    bool gas;
    bool canGasDamage;


    void Start()
    {
        // Needs an object tagged Manager that carries a GameManager, because CheckGas and Update
        // read localGas from it on every call.
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        controller = GetComponent<BotController>();
        // The first check runs after 1 second and then every second, so the gas flag can be up to
        // a second behind the bot's position.
        InvokeRepeating("CheckGas", 1f, 1f);
        canGasDamage = true;

        GenerateUsername();
    }

    /// <summary>
    /// Only damage and injure are used; bone, direction and force are ignored. Health can go below
    /// zero, and the hit that first takes it to zero or under kills.
    /// </summary>
    public void Damage(int damage, string bone, Vector3 direction, int force, bool injure)
    {
        health -= damage;

        if (injure)
        {
            injured = true;
        }

        // With health 5 and damage 10, health becomes -5 and the earlier value 5 was positive, so
        // the corpse spawns; a later 2-point hit gives -7, and -7 + 2 is not positive, so death
        // does not run twice.
        if (health <= 0 && health + damage > 0)
        {
            DeadReplacement();
            Death();
        }
    }

    void DeadReplacement()
    {
        GameObject dead = Instantiate(deadReplacement, transform.position, transform.rotation);

        // The corpse copy is destroyed after 10 seconds.
        Destroy(dead, 10f);
    }

    public void Medkit(int amount)
    {
        // The count drops on every call; with health 90 and an amount of 25, health reaches 115
        // and is then clamped to 100.
        medkitCount--;

        if (health < 100)
        {
            health += amount;
        }

        if (health > 100)
        {
            health = 100;
        }
    }

    public void AddMedkit()
    {
        medkitCount++;
    }

    public void DropItem(string itemName)
    {
        // A copy spawns for every item whose itemName matches, so an array with duplicate names
        // drops several.
        foreach (Item itm in items)
        {
            if (itm.itemName == itemName)
            {
                GameObject spawn = Instantiate(itm.gameObject, transform.position, Quaternion.identity);

                // x and z move randomly by up to 0.2 either way, and y is set 0.8 below the root
                // transform.
                Vector3 position = new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.root.position.y - 0.8f, transform.position.z + Random.Range(-0.2f, 0.2f));

                spawn.transform.position = position;
            }
        }
    }
    public void Death()
    {
        // Matching uses the GameObject names of the weapon and armor pieces, so a piece only drops
        // if its name equals an Item's itemName.
        if (currentWeapon != null)
        {
            DropItem(currentWeapon.name);
        }

        if (helmet.gameObject.activeInHierarchy)
        {
            DropItem(helmet.name);
        }

        if (heavyHelmet.gameObject.activeInHierarchy)
        {
            DropItem(heavyHelmet.name);
        }

        if (chestPlate.gameObject.activeInHierarchy)
        {
            DropItem(chestPlate.name);
        }

        if (heavyChestPlate.gameObject.activeInHierarchy)
        {
            DropItem(heavyChestPlate.name);
        }

        Destroy(gameObject);
    }

    void Update()
    {
        if (manager.localGas != null)
        {
            // canGasDamage stays false while a GasDamage run waits, so only one runs at a time: 2
            // damage every 0.5 seconds, about 4 per second outside the zone.
            if (gas && canGasDamage)
            {
                StartCoroutine(GasDamage());
            }
        }

        if (injured)
        {
            // The material and particle are set again every frame from injured. Only Damage sets
            // injured, and only when injure is true.
            characterMesh.material = injuredMaterial;
            injuredParticle.SetActive(true);
        }
        else
        {
            characterMesh.material = defaultMaterial;
            injuredParticle.SetActive(false);
        }
    }

    public void EquipGear(int index)
    {
        // Indices 0 and 1 choose the light or heavy chest, and 2 and 3 the light or heavy helmet.
        // Each choice turns off the other piece of its pair, and any other index changes nothing.
        if (index == 0)
        {
            chestPlate.SetActive(true);
            heavyChestPlate.SetActive(false);
        }

        if (index == 1)
        {
            chestPlate.SetActive(false);
            heavyChestPlate.SetActive(true);
        }

        if (index == 2)
        {
            helmet.SetActive(true);
            heavyHelmet.SetActive(false);
        }

        if (index == 3)
        {
            helmet.SetActive(false);
            heavyHelmet.SetActive(true);
        }
    }
    public void CheckGas()
    {
        if (manager.localGas != null)
        {
            // gas is true when the position lies outside the collider's axis-aligned bounds, so
            // the collider marks the area where no gas damage is taken.
            if (!manager.localGas.GetComponent<Collider>().bounds.Contains(transform.position))
            {
                gas = true;
            }
            else
            {
                gas = false;
            }
        }
        else
        {
            gas = false;
        }
    }

    IEnumerator GasDamage()
    {
        canGasDamage = false;

        yield return new WaitForSeconds(0.5f);

        // Passes injure as false, so gas damage never marks the bot injured.
        Damage(2, "Gas", Vector3.zero, 0, false);
        canGasDamage = true;
    }

    public Transform SearchHierarchyForBone(Transform current, string name)
    {
        // Searches depth-first, checking a parent before its children. The first match in child
        // order is returned, and null comes back when no transform in the subtree has the name.
        if (current.name == name)
        {
            return current;
        }

        for (int i = 0; i < current.childCount; ++i)
        {
            Transform found = SearchHierarchyForBone(current.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
    public void GenerateUsername()
    {
        // The int overload excludes 999, giving names from Player0 to Player998 with no zero
        // padding.
        int number = Random.Range(0, 999);
        username = "Player" + number.ToString();
    }
}
