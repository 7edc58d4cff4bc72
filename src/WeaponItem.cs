/*
 * Ammo counts carried by a dropped weapon pickup, written by WeaponsManager.DropWeapon.
 */
using UnityEngine;

public class WeaponItem : MonoBehaviour
{
    public int currentMagazine;
    public int totalBullets;
}
