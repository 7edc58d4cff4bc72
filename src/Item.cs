/*
 * Marks a world pickup with its category, name and index, and hides it once picked up.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public ItemType itemType;
    public string itemName;
    public int index;

    public void PickupInteract()
    {
        gameObject.SetActive(false);  
    }    

    public enum ItemType
    {
        Weapon,
        Ammo,
        Attachment,
        Gear,
        Heal
    }
}
