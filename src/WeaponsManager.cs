/*
 * Keeps a primary and a secondary slot over a set of weapon objects and activates them one at a
 * time. Pickups come in through the public AddWeapon and swaps through SwitchWeapons. Both end in
 * a loop that activates the weapon whose GameObject name matches, deactivates all others and
 * points the root Player's currentWeapon at it. Weapons are matched by name throughout, so pickup
 * names, object names and Item.itemName must agree. Replacing a held weapon first spawns its
 * pickup, carrying its ammo, through DropWeapon.
 */
using UnityEngine;

public class WeaponsManager : MonoBehaviour
{
    public GameObject currentWeapon;

    public GameObject primaryWeapon, secondaryWeapon;

    /// <summary>
    /// Every weapon object on the player, matched to pickups by GameObject name.
    /// </summary>
    public GameObject[] weapons;

    /// <summary>
    /// Pickup prefabs, matched by itemName when a weapon is dropped; each needs a WeaponItem
    /// component.
    /// </summary>
    public Item[] weaponPickups;

    /// <summary>
    /// The first pickup fills the primary slot. A second, different one fills the secondary slot
    /// only if the current gun is not firing or reloading. A duplicate of a weapon already held
    /// only adds its reserve ammo. A third, different weapon replaces the current one.
    /// </summary>
    public void AddWeapon(string weaponName, int currentMagazine, int totalBullets)
    {
        if (primaryWeapon == null)
        {
            AddWeapon(weaponName, currentMagazine, totalBullets, 0);
        }

        else if (secondaryWeapon == null && weaponName != primaryWeapon.name)
        {
            if (currentWeapon != null && !currentWeapon.GetComponent<Weapon>().shooting && !currentWeapon.GetComponent<Weapon>().reloading)
            {
                AddWeapon(weaponName, currentMagazine, totalBullets, 1);
            }
        }

        else if (primaryWeapon != null && weaponName == primaryWeapon.name)
        {
            primaryWeapon.GetComponent<Weapon>().totalBullets = primaryWeapon.GetComponent<Weapon>().totalBullets + totalBullets;
        }

        else if (secondaryWeapon != null && weaponName == secondaryWeapon.name)
        {
            secondaryWeapon.GetComponent<Weapon>().totalBullets = secondaryWeapon.GetComponent<Weapon>().totalBullets + totalBullets;
        }

        else if (currentWeapon != null && primaryWeapon != null && secondaryWeapon != null && weaponName != primaryWeapon.name && weaponName != secondaryWeapon.name)
        {
            // The held weapon's pickup is spawned with its current ammo before the new weapon
            // takes its slot.
            DropWeapon(currentWeapon.name, currentWeapon.GetComponent<Weapon>().currentMagazine, currentWeapon.GetComponent<Weapon>().totalBullets);

            // The new weapon takes the slot of whichever weapon was in hand.
            if (currentWeapon == primaryWeapon)
            {
                AddWeapon(weaponName, currentMagazine, totalBullets, 0);
            }

            else if (currentWeapon == secondaryWeapon)
            {
                AddWeapon(weaponName, currentMagazine, totalBullets, 1);
            }
        }
    }

    public void SwitchWeapons()
    {
        // Switching is ignored with the secondary slot empty, or while the current gun is firing or
        // reloading, so a Reload coroutine is not cut off by the weapon being deactivated.
        if (secondaryWeapon != null && !currentWeapon.GetComponent<Weapon>().shooting && !currentWeapon.GetComponent<Weapon>().reloading)
        {
            if (currentWeapon == primaryWeapon)
            {
                // This local shadows the field, hence the explicit this. The weapon's own ammo
                // counts are passed back in, so the switch leaves them unchanged.
                Weapon secondaryWeapon = this.secondaryWeapon.GetComponent<Weapon>();
                EquipWeapon(secondaryWeapon.name, secondaryWeapon.currentMagazine, secondaryWeapon.totalBullets);
            }

            else if (currentWeapon == secondaryWeapon)
            {
                Weapon primaryWeapon = this.primaryWeapon.GetComponent<Weapon>();
                EquipWeapon(primaryWeapon.name, primaryWeapon.currentMagazine, primaryWeapon.totalBullets);
            }
        }
    }

    /// <summary>
    /// Activates the named weapon with the given ammo and deactivates all others. Type 0 puts it in
    /// the primary slot and any other value in the secondary, and it becomes current. If no name
    /// matches, every weapon is deactivated and the slots stay as they were.
    /// </summary>
    void AddWeapon(string weaponName, int currentMagazine, int totalBullets, int type)
    {
        foreach (GameObject weapon in weapons)
        {
            if (weapon.name == weaponName)
            {
                weapon.SetActive(true);

                weapon.GetComponent<Weapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<Weapon>().totalBullets = totalBullets;

                //Primary weapon
                if (type == 0)
                {
                    primaryWeapon = weapon;
                    currentWeapon = primaryWeapon;
                }

                //Secondary Weapon
                else
                {
                    secondaryWeapon = weapon;
                    currentWeapon = secondaryWeapon;
                }

                transform.root.GetComponent<Player>().currentWeapon = currentWeapon.GetComponent<Weapon>();
            }

            else
            {
                weapon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs the same activation loop as the private AddWeapon but leaves the slots untouched.
    /// </summary>
    void EquipWeapon(string weaponName, int currentMagazine, int totalBullets)
    {
        foreach (GameObject weapon in weapons)
        {
            if (weapon.name == weaponName)
            {
                weapon.SetActive(true);

                weapon.GetComponent<Weapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<Weapon>().totalBullets = totalBullets;

                currentWeapon = weapon;

                transform.root.GetComponent<Player>().currentWeapon = currentWeapon.GetComponent<Weapon>();
            }

            else
            {
                weapon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns a copy of each pickup whose itemName matches, at the manager's x and z and 0.9 below
    /// the root's y, carrying the dropped weapon's ammo.
    /// </summary>
    void DropWeapon(string weaponName, int currentMagazine, int totalBullets)
    {
        foreach (Item item in weaponPickups)
        {
            if (item.itemName == weaponName)
            {
                GameObject itemDrop = Instantiate(item.gameObject, transform.position, Quaternion.identity);
                Vector3 dropPos = new Vector3(transform.position.x, transform.root.position.y - 0.9f, transform.position.z);
                itemDrop.transform.position = dropPos;
                itemDrop.GetComponent<WeaponItem>().currentMagazine = currentMagazine;
                itemDrop.GetComponent<WeaponItem>().totalBullets = totalBullets;
            }
        }
    }
}
