/*
 * Applies the skin material whose index is saved in PlayerPrefs under weaponName plus "Skin",
 * falling back to index 0.
 */
using UnityEngine;

public class WeaponSkinManager : MonoBehaviour
{
    public Material[] skins;

    public MeshRenderer weaponMesh;

    public string weaponName;

    void Start()
    {
        int skin = PlayerPrefs.GetInt(weaponName + "Skin");

        weaponMesh.material = skins[skin];
    }
}
