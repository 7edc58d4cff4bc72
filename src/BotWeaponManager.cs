/*
 * Manages a bot's two weapon slots by switching between the child weapon objects listed in
 * weapons, matched by name. The public AddWeapon decides what a pickup does. The private AddWeapon
 * and EquipWeapon then show the chosen object, hide every other one and copy the ammo counts onto
 * its BotWeapon. DropWeapon leaves a replaced weapon on the ground as a pickup.
 */
using UnityEngine;

public class BotWeaponManager : MonoBehaviour {

    public GameObject currentWeapon;
    public GameObject primaryWeapon;
    public GameObject secondaryWeapon;

    public GameObject[] weapons;
    public Item[] weaponPickups;


    /// <summary>
    /// The checks run in order: fill an empty primary slot, then an empty secondary slot with
    /// another weapon, then add ammo to a weapon already held, and only then replace the current
    /// weapon.
    /// </summary>
    public void AddWeapon(string weaponName, int currentMagazine, int totalBullets) {

        if (primaryWeapon == null) {
            AddWeapon(weaponName, currentMagazine, totalBullets, 0);
        }
        else if (secondaryWeapon == null && weaponName != primaryWeapon.name) {
            // The second slot is filled only while the held weapon is neither shooting nor
            // reloading; otherwise the pickup is ignored.
            if (currentWeapon != null && !currentWeapon.GetComponent<BotWeapon>().shooting && !currentWeapon.GetComponent<BotWeapon>().reloading) {
                AddWeapon(weaponName, currentMagazine, totalBullets, 1);
            }
        }
        else if (primaryWeapon != null && weaponName == primaryWeapon.name) {
            // A weapon that is already held only gains reserve ammo, and the pickup's magazine
            // count is discarded.
            primaryWeapon.GetComponent<BotWeapon>().totalBullets += totalBullets;
        }
        else if (secondaryWeapon != null && weaponName == secondaryWeapon.name) {
            secondaryWeapon.GetComponent<BotWeapon>().totalBullets += totalBullets;
        }
        else if (currentWeapon != null && primaryWeapon != null && secondaryWeapon != null && weaponName != primaryWeapon.name && weaponName != secondaryWeapon.name) {
            // With both slots holding other weapons, the held one is dropped with its ammo and the
            // new one takes its slot.
            DropWeapon(currentWeapon.name, currentWeapon.GetComponent<BotWeapon>().currentMagazine, currentWeapon.GetComponent<BotWeapon>().totalBullets);
            
            if(currentWeapon == primaryWeapon) {
                AddWeapon(weaponName, currentMagazine, totalBullets, 0);
            } else if(currentWeapon == secondaryWeapon) {
                AddWeapon(weaponName, currentMagazine, totalBullets, 1);
            }
        }
    }


    public void SwitchWeapons() {
        if (!currentWeapon.GetComponent<BotWeapon>().shooting && !currentWeapon.GetComponent<BotWeapon>().reloading) {
            if (currentWeapon == primaryWeapon) {
                BotWeapon botWeapon = secondaryWeapon.GetComponent<BotWeapon>();
                // botWeapon.name is the weapon GameObject's name, which is what EquipWeapon
                // matches. The weapon's own ammo counts are passed back in, so nothing is lost.
                EquipWeapon(botWeapon.name, botWeapon.currentMagazine, botWeapon.totalBullets);
            }
            else if (currentWeapon == secondaryWeapon) {
                BotWeapon botWeapon = primaryWeapon.GetComponent<BotWeapon>();
                EquipWeapon(botWeapon.name, botWeapon.currentMagazine, botWeapon.totalBullets);
            }
        }
    }


    /// <summary>
    /// type 0 fills primaryWeapon and any other value fills secondaryWeapon, and the filled slot
    /// becomes current. The match is shown and loaded and every other entry is hidden; if names
    /// repeat, the last match wins. The root Bot is marked geared even when nothing matches.
    /// </summary>
    private void AddWeapon(string weaponName, int currentMagazine, int totalBullets, int type) {
        foreach (GameObject weapon in weapons) {
            if(weapon.name == weaponName) {
                weapon.SetActive(true);
                weapon.GetComponent<BotWeapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<BotWeapon>().totalBullets = totalBullets;

                if(type == 0) {
                    primaryWeapon = weapon;
                    currentWeapon = primaryWeapon;
                } else {
                    secondaryWeapon = weapon;
                    currentWeapon = secondaryWeapon;
                }

                continue;
            }

            weapon.SetActive(false);
        }
        transform.root.GetComponent<Bot>().geared = true;
    }


    /// <summary>
    /// Works like the private AddWeapon but leaves both slots as they are, changing only which
    /// weapon is current.
    /// </summary>
    private void EquipWeapon(string weaponName, int currentMagazine, int totalBullets) {
        foreach (GameObject weapon in weapons) {
            if (weapon.name == weaponName) {
                weapon.SetActive(true);
                weapon.GetComponent<BotWeapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<BotWeapon>().totalBullets = totalBullets;
                
                currentWeapon = weapon;
                continue;
            }

            weapon.SetActive(false);
        }
    }


    private void DropWeapon(string weaponName, int currentMagazine, int totalBullets) {
        foreach (Item item in weaponPickups) {
            if(weaponName == item.itemName) {
                // One copy spawns for each pickup whose itemName matches. It is placed 0.9 below
                // the root's height and carries the dropped weapon's ammo.
                GameObject itemDrop = Instantiate(item.gameObject, transform.position, Quaternion.identity);
                Vector3 position = new Vector3(transform.position.x, transform.root.position.y - 0.9f, transform.position.z);
                itemDrop.transform.position = position;
                itemDrop.GetComponent<WeaponItem>().currentMagazine = currentMagazine;
                itemDrop.GetComponent<WeaponItem>().totalBullets = totalBullets;
            }
        }
    }
}
