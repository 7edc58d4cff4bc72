/*
 * Casts a ray each frame from this object along its forward axis, within range and on the given
 * layers, and shows the manager's pickup button with the item's name while an object tagged "Item"
 * is hit, hiding it otherwise. PickupItem acts on the result of the latest raycast, so it relies
 * on Update having just hit an item. It sorts the item by type: weapons go to the WeaponsManager
 * on the first child, gear changes the local player's gear tiers, and medkits and attachments go
 * to the player and the manager. Each accepted item gets PickupInteract and the pickup sound.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public float range;
    public LayerMask layer;
    /// <summary>
    /// Shared between Update, which overwrites it on each hit, and PickupItem, which reads the
    /// object it points at.
    /// </summary>
    private RaycastHit hit;
    private GameManager manager;
    private Player player;

    private void Start()
    {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        // Gear, medkits and sounds go to the local player's Player, which is found once through
        // the manager.
        player = manager.localPlayer.GetComponent<Player>();
    }

    private void Update()
    {
        if (Physics.Raycast(transform.position, transform.forward, out hit, range, layer))
        {
            if (hit.transform.tag == "Item")
            {
                manager.ShowPickupButton(hit.transform.GetComponent<Item>().itemName);
            }
            else
            {
                manager.HidePickupButton();
            }
        }
        else
        {
            manager.HidePickupButton();
        }
    }

    // Pickup an item. //
    public void PickupItem()
    {
        Item item = hit.transform.GetComponent<Item>();

        // If item type is Weapon. //
        if (item.itemType == Item.ItemType.Weapon)
        {
            // If player has no weapon. //
            if (player.currentWeapon == null)
            {
                WeaponItem weaponItem = item.GetComponent<WeaponItem>();
                transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon(item.itemName, weaponItem.currentMagazine, weaponItem.totalBullets);
                item.PickupInteract();
                player.PickupSound();
            }
            // If player has a weapon. //
            else
            {
                // While the held weapon is reloading or shooting, the pickup is ignored and the
                // item stays in the world.
                if ((player.currentWeapon.reloading == false) && (player.currentWeapon.shooting == false))
                {
                    WeaponItem weaponItem = item.GetComponent<WeaponItem>();
                    transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon(item.itemName, weaponItem.currentMagazine, weaponItem.totalBullets);
                    item.PickupInteract();
                    player.PickupSound();
                }
            }
        }
        // If item is gear. //
        else if (item.itemType == Item.ItemType.Gear)
        {
            // gear.x holds the chest tier and gear.y the helmet tier, with 1 for light and 2 for
            // heavy; taking the other tier of the same slot drops a copy of the old one, while
            // taking the same tier again only sets the value.
            if (item.itemName == "Chestplate")
            {
                // If already has heavy chestplate. //
                if (player.gear.x == 2)
                {
                    player.DropItem("Heavy Chestplate");
                }
                player.gear.x = 1;
            }
            else if (item.itemName == "Heavy Chestplate")
            {
                // If already has chestplate. //
                if (player.gear.x == 1)
                {
                    player.DropItem("Chestplate");
                }
                player.gear.x = 2;
            }
            else if (item.itemName == "Helmet")
            {
                // If already has a heavy helmet. //
                if (player.gear.y == 2)
                {
                    player.DropItem("Heavy Helmet");
                }
                player.gear.y = 1;
            }
            else if (item.itemName == "Heavy Helmet")
            {
                // If already has a helmet. //
                if (player.gear.y == 1)
                {
                    player.DropItem("Helmet");
                }
                player.gear.y = 2;
            }
            // Runs for any gear item, even a name that none of the branches above matches, which
            // leaves gear unchanged.
            item.PickupInteract();
            player.PickupSound();
        }
        // If item is medkit. //
        else if (item.itemType == Item.ItemType.Heal)
        {
            player.AddMedkit();
            item.PickupInteract();
            player.PickupSound();
        }
        else if (item.itemType == Item.ItemType.Attachment)
        {
            manager.AddAttachment(item.itemName);
            item.PickupInteract();
            player.PickupSound();
        }
    }
}
