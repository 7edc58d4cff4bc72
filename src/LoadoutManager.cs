/*
 * Runs a weapon-skin shop menu. Picking a weapon shows its model and skin panel. Picking a skin
 * previews its material and shows either a priced buy button or an equip button. The buy and equip
 * handlers then save the result. The weapon and skin chosen in SelectSkin are kept in
 * lastSelectedWeaponName and lastSelectedSkinName, and BuySkin and EquipSkin read them, so a skin
 * has to be selected before buy or equip has any effect. Coins are read and written through
 * ZPlayerPrefs under "BC Coins", while owned-skin lists and equipped indices go to PlayerPrefs.
 * Skin prices and skin order are each spelled out by hand in SelectSkin, BuySkin and EquipSkin, so
 * a change to one must be copied to the others.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadoutManager : MonoBehaviour
{
  /// <summary>
  /// Each entry is shown or hidden by comparing its GameObject name with the string passed to
  /// SelectWeapon, so the names must equal the weapon strings the UI sends, such as "Ak-47" or
  /// "Sniper Rifle", character for character.
  /// </summary>
  public GameObject[] weapons;

  /// <summary>
  /// Skin panels are matched the same way, by exact GameObject name, so one weapon name turns on
  /// the matching entry here and the matching entry in weapons in the same call.
  /// </summary>
  public GameObject[] weaponSkins;

  /// <summary>
  /// SelectSkin swaps the material on this renderer to preview the chosen Ak-47 skin.
  /// </summary>
  public MeshRenderer akMesh;
  /// <summary>
  /// Indexed by skin position: 0 Default, 1 Forest, 2 Urban, 3 Golden, 4 Veteran. EquipSkin stores
  /// the same number under "Ak-47Skin", so reordering this array changes which skin a stored index
  /// points to. It needs at least five entries, or selecting Veteran throws
  /// IndexOutOfRangeException.
  /// </summary>
  public Material[] akSkins;

  public MeshRenderer M16Mesh;
  /// <summary>
  /// Same layout as akSkins, with Default, Forest, Vulcan, Water and Sporting at indices 0 to 4,
  /// matching the numbers EquipSkin writes to "M-16Skin".
  /// </summary>
  public Material[] M16Skins;

  public MeshRenderer umpMesh;
  /// <summary>
  /// Default, Rust, Wild, Vector and Ghost at indices 0 to 4, matching the numbers EquipSkin writes
  /// to "Ump-45Skin".
  /// </summary>
  public Material[] umpSkins;

  public MeshRenderer sniperRifleMesh;
  /// <summary>
  /// Default, Polymer, Carbon, Snake and Hex at indices 0 to 4, matching the numbers EquipSkin
  /// writes to "Sniper RifleSkin".
  /// </summary>
  public Material[] sniperRifleSkins;

  public MeshRenderer m1911Mesh;
  /// <summary>
  /// This weapon has only four skins, Default, Elite, Ghost and Golden at indices 0 to 3, so
  /// SelectSkin never reads past index 3 here.
  /// </summary>
  public Material[] m1911Skins;

  public MeshRenderer shotgunMesh;
  /// <summary>
  /// Default, Forest, Veteran, Sporting and Cubex at indices 0 to 4, matching the numbers EquipSkin
  /// writes to "ShotgunSkin".
  /// </summary>
  public Material[] shotgunSkins;

  public MeshRenderer revolverMesh;
  /// <summary>
  /// Default, Elite, Rage, Golden and Heat at indices 0 to 4, matching the numbers EquipSkin writes
  /// to "RevolverSkin".
  /// </summary>
  public Material[] revolverSkins;

  public MeshRenderer sksMesh;
  /// <summary>
  /// Default, Lime, Tan, Golden and Raster at indices 0 to 4, matching the numbers EquipSkin writes
  /// to "SksSkin".
  /// </summary>
  public Material[] sksSkins;

  public MeshRenderer asValMesh;
  /// <summary>
  /// Default, Water, Tan, Ghost and Elite at indices 0 to 4, matching the numbers EquipSkin writes
  /// to "As ValSkin".
  /// </summary>
  public Material[] asValSkins;

  /// <summary>
  /// Child 0 of this object must hold a UI Text, because ShowBuyButton writes the price into it and
  /// colors it by affordability.
  /// </summary>
  public GameObject buyButton;
  /// <summary>
  /// Every method here that changes this button also sets buyButton in the same call, turning one
  /// on and the other off or both off.
  /// </summary>
  public GameObject equipButton;

  /// <summary>
  /// Only SelectSkin writes this field; BuySkin and EquipSkin read it. Until the first SelectSkin
  /// call it is null, so neither method matches a branch and only the click sound plays.
  /// </summary>
  string lastSelectedWeaponName;
  /// <summary>
  /// BuySkin and EquipSkin compare this against their exact, case-sensitive skin strings. A name
  /// they don't list makes both calls store nothing.
  /// </summary>
  string lastSelectedSkinName;

  void Update()
  {

  }

  /// <summary>
  /// Turns on the entries whose name equals weaponName and turns off all others in both arrays. An
  /// unknown name hides everything, and duplicate names would all be turned on.
  /// </summary>
  public void SelectWeapon(string weaponName)
  {
    foreach (GameObject weapon in weapons)
    {
      if (weaponName == weapon.name)
        weapon.SetActive(true);
      else
        weapon.SetActive(false);
    }

    foreach (GameObject weaponSkin in weaponSkins)
    {
      if (weaponName == weaponSkin.name)
        weaponSkin.SetActive(true);
      else
        weaponSkin.SetActive(false);
    }

    // Both buttons are hidden because no skin has been picked for the newly shown weapon; they
    // come back only when SelectSkin runs. The last selected weapon and skin are not cleared, so a
    // BuySkin or EquipSkin call before the next skin choice still acts on the earlier pair.
    buyButton.SetActive(false);
    equipButton.SetActive(false);

    // Needs a MenuManager component on this same GameObject.
    GetComponent<MenuManager>().ClickSound();
  }

  /// <summary>
  /// data has the form "weapon,skin". For example, "Ak-47,Urban" splits into weaponName "Ak-47" and
  /// skinName "Urban". Without a comma, Split returns one element and reading index 1 throws
  /// IndexOutOfRangeException. Any text after a second comma is ignored.
  /// </summary>
  public void SelectSkin(string data)
  {
    string[] splittedData = data.Split(char.Parse(","));
    string weaponName = splittedData[0];
    string skinName = splittedData[1];

    // The pair is stored before any UI change, so a later BuySkin or EquipSkin targets it even
    // when it matches none of the branches below.
    lastSelectedWeaponName = weaponName;
    lastSelectedSkinName = skinName;

    // Owned non-default skins get the equip button here. The weapon blocks below show the buy
    // button only when IsPurchased is false, so one selection never ends up with both. Default is
    // left to each weapon block, which always shows equip for it.
    if (skinName != "Default" && IsPurchased(weaponName, skinName))
    {
      ShowEquipButton();
    }

    // Each weapon block previews the material at the skin's index and, for an unowned skin, shows
    // its price. For example, "Ak-47,Golden" when not owned sets akSkins[3] and calls
    // ShowBuyButton(18000). A skin name not listed leaves the mesh and the buttons as they were.
    if (weaponName == "Ak-47")
    {
      // Default needs no ownership check and has no price, so it always goes straight to the equip
      // button.
      if (skinName == "Default")
      {
        akMesh.material = akSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Forest")
      {
        // The 5000 shown here must equal what BuySkin checks and deducts for Ak-47 Forest, or the
        // displayed price and the charged price will differ.
        akMesh.material = akSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(5000);
      }
      else if (skinName == "Urban")
      {
        akMesh.material = akSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Golden")
      {
        akMesh.material = akSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(18000);
      }
      else if (skinName == "Veteran")
      {
        akMesh.material = akSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(30000);
      }
    }

    // M-16 prices by index are 5000, 8000, 18000 and 30000, the same tiers as Ak-47. BuySkin
    // repeats these amounts.
    if (weaponName == "M-16")
    {
      if (skinName == "Default")
      {
        M16Mesh.material = M16Skins[0];
        ShowEquipButton();
      }
      else if (skinName == "Forest")
      {
        M16Mesh.material = M16Skins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(5000);
      }
      else if (skinName == "Vulcan")
      {
        M16Mesh.material = M16Skins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Water")
      {
        M16Mesh.material = M16Skins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(18000);
      }
      else if (skinName == "Sporting")
      {
        M16Mesh.material = M16Skins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(30000);
      }
    }

    // Ump-45 prices by index are 3000, 6000, 12000 and 26000, the cheapest top tier of the
    // five-skin weapons.
    if (weaponName == "Ump-45")
    {
      if (skinName == "Default")
      {
        umpMesh.material = umpSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Rust")
      {
        umpMesh.material = umpSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(3000);
      }
      else if (skinName == "Wild")
      {
        umpMesh.material = umpSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(6000);
      }
      else if (skinName == "Vector")
      {
        umpMesh.material = umpSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(12000);
      }
      else if (skinName == "Ghost")
      {
        umpMesh.material = umpSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(26000);
      }
    }

    // Sniper Rifle prices by index are 8000, 16000, 28000 and 42000. BuySkin repeats these
    // amounts.
    if (weaponName == "Sniper Rifle")
    {
      if (skinName == "Default")
      {
        sniperRifleMesh.material = sniperRifleSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Polymer")
      {
        sniperRifleMesh.material = sniperRifleSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Carbon")
      {
        sniperRifleMesh.material = sniperRifleSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(16000);
      }
      else if (skinName == "Snake")
      {
        sniperRifleMesh.material = sniperRifleSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(28000);
      }
      else if (skinName == "Hex")
      {
        sniperRifleMesh.material = sniperRifleSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(42000);
      }
    }

    // M1911 has three paid skins, at 4000, 8000 and 18000, so it has no fifth branch.
    if (weaponName == "M1911")
    {
      if (skinName == "Default")
      {
        m1911Mesh.material = m1911Skins[0];
        ShowEquipButton();
      }
      else if (skinName == "Elite")
      {
        m1911Mesh.material = m1911Skins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(4000);
      }
      else if (skinName == "Ghost")
      {
        m1911Mesh.material = m1911Skins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Golden")
      {
        m1911Mesh.material = m1911Skins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(18000);
      }
    }

    // Shotgun prices by index are 6000, 12000, 18000 and 28000.
    if (weaponName == "Shotgun")
    {
      if (skinName == "Default")
      {
        shotgunMesh.material = shotgunSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Forest")
      {
        shotgunMesh.material = shotgunSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(6000);
      }
      else if (skinName == "Veteran")
      {
        shotgunMesh.material = shotgunSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(12000);
      }
      else if (skinName == "Sporting")
      {
        shotgunMesh.material = shotgunSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(18000);
      }
      else if (skinName == "Cubex")
      {
        shotgunMesh.material = shotgunSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(28000);
      }
    }

    // Revolver prices by index are 4000, 8000, 16000 and 32000.
    if (weaponName == "Revolver")
    {
      if (skinName == "Default")
      {
        revolverMesh.material = revolverSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Elite")
      {
        revolverMesh.material = revolverSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(4000);
      }
      else if (skinName == "Rage")
      {
        revolverMesh.material = revolverSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Golden")
      {
        revolverMesh.material = revolverSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(16000);
      }
      else if (skinName == "Heat")
      {
        revolverMesh.material = revolverSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(32000);
      }
    }

    // Sks prices by index are 6000, 12000, 20000 and 38000.
    if (weaponName == "Sks")
    {
      if (skinName == "Default")
      {
        sksMesh.material = sksSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Lime")
      {
        sksMesh.material = sksSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(6000);
      }
      else if (skinName == "Tan")
      {
        sksMesh.material = sksSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(12000);
      }
      else if (skinName == "Golden")
      {
        sksMesh.material = sksSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(20000);
      }
      else if (skinName == "Raster")
      {
        sksMesh.material = sksSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(38000);
      }
    }

    // As Val has the highest price in this menu: Elite costs 48000 at index 4. The others are
    // 8000, 18000 and 32000.
    if (weaponName == "As Val")
    {
      if (skinName == "Default")
      {
        asValMesh.material = asValSkins[0];
        ShowEquipButton();
      }
      else if (skinName == "Water")
      {
        asValMesh.material = asValSkins[1];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(8000);
      }
      else if (skinName == "Tan")
      {
        asValMesh.material = asValSkins[2];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(18000);
      }
      else if (skinName == "Ghost")
      {
        asValMesh.material = asValSkins[3];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(32000);
      }
      else if (skinName == "Elite")
      {
        asValMesh.material = asValSkins[4];

        if (!IsPurchased(weaponName, skinName))
          ShowBuyButton(48000);
      }
    }

    // The click sound plays even when the weapon or skin matched no branch.
    GetComponent<MenuManager>().ClickSound();
  }

  /// <summary>
  /// Switches to buy mode and writes cost into the button's child text, then colors that text by
  /// comparing cost with the current coin balance. For example, cost 8000 turns red with 5000 coins
  /// and white with exactly 8000. That matches the &gt;= test BuySkin uses to allow the purchase.
  /// </summary>
  public void ShowBuyButton(int cost)
  {
    buyButton.SetActive(true);
    equipButton.SetActive(false);

    // The child Text is looked up again on each of the next lines, so the Text must stay at child
    // index 0 of buyButton.
    buyButton.transform.GetChild(0).GetComponent<Text>().text = cost.ToString();

    // Only a balance strictly below cost shows red. A balance equal to the price counts as
    // affordable.
    if (cost > ZPlayerPrefs.GetInt("BC Coins"))
      buyButton.transform.GetChild(0).GetComponent<Text>().color = Color.red;
    else
      buyButton.transform.GetChild(0).GetComponent<Text>().color = Color.white;
  }

  /// <summary>
  /// Called by SelectSkin for Default or owned skins and by BuySkin after a successful purchase, so
  /// the player can equip right away.
  /// </summary>
  public void ShowEquipButton()
  {
    buyButton.SetActive(false);
    equipButton.SetActive(true);
  }

  /// <summary>
  /// For the selected pair, if coins are at least the price, subtracts the price and appends
  /// "Skin," to the weapon's owned list, then shows the equip button. For example, 20000 coins
  /// buying "M-16,Water" at 18000 leaves 2000 and adds "Water," to "Owned M-16 Skins". With too few
  /// coins, nothing is stored, the buttons stay as they are and only the click sound plays.
  /// </summary>
  public void BuySkin()
  {
    if (lastSelectedWeaponName == "Ak-47")
    {
      // Default costs nothing. Instead of a purchase, this branch writes equipped index 0.
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        // The balance is read once for the test and again to compute the new value. Nothing
        // changes it in between, so both reads agree.
        if (ZPlayerPrefs.GetInt("BC Coins") >= 5000)
        {
          // The deduction is stored before ownership is recorded.
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 5000);

          // The trailing comma keeps the stored list in the "name,name," form that IsPurchased
          // splits. The key must equal "Owned " + weapon name + " Skins", which is how IsPurchased
          // builds it.
          PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Forest,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Urban")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Urban,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Golden")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);

          PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Golden,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Veteran")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 30000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 30000);

          PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Veteran,");
          ShowEquipButton();
        }
      }
    }

    // Charges 5000, 8000, 18000 and 30000, the same values SelectSkin shows for M-16.
    if (lastSelectedWeaponName == "M-16")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("M-16Skin", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 5000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 5000);

          PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Forest,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Vulcan")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Vulcan,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Water")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);

          PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Water,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Sporting")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 30000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 30000);

          PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Sporting,");
          ShowEquipButton();
        }
      }
    }

    // Charges 3000, 6000, 12000 and 26000, the same values SelectSkin shows for Ump-45.
    if (lastSelectedWeaponName == "Ump-45")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 0);
      }
      else if (lastSelectedSkinName == "Rust")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 3000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 3000);

          PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Rust,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Wild")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 6000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 6000);

          PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Wild,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Vector")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 12000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 12000);

          PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Vector,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 26000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 26000);

          PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Ghost,");
          ShowEquipButton();
        }
      }
    }

    // Charges 8000, 16000, 28000 and 42000. The owned list key keeps the space from the weapon
    // name: "Owned Sniper Rifle Skins".
    if (lastSelectedWeaponName == "Sniper Rifle")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 0);
      }
      else if (lastSelectedSkinName == "Polymer")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Polymer,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Carbon")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 16000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 16000);

          PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Carbon,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Snake")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 28000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 28000);

          PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Snake,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Hex")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 42000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 42000);

          PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Hex,");
          ShowEquipButton();
        }
      }
    }

    // Charges 4000, 8000 and 18000 for the three paid M1911 skins.
    if (lastSelectedWeaponName == "M1911")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("M1911", 0);
      }
      else if (lastSelectedSkinName == "Elite")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 4000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 4000);

          PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Elite,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Ghost,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Golden")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);

          PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Golden,");
          ShowEquipButton();
        }
      }
    }

    // Charges 6000, 12000, 18000 and 28000, the same values SelectSkin shows for Shotgun.
    if (lastSelectedWeaponName == "Shotgun")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Shotgun", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 6000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 6000);

          PlayerPrefs.SetString("Owned Shotgun Skins", PlayerPrefs.GetString("Owned Shotgun Skins") + "Forest,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Veteran")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 12000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 12000);

          PlayerPrefs.SetString("Owned Shotgun Skins", PlayerPrefs.GetString("Owned Shotgun Skins") + "Veteran,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Sporting")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);

          PlayerPrefs.SetString("Owned Shotgun Skins", PlayerPrefs.GetString("Owned Shotgun Skins") + "Sporting,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Cubex")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 28000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 28000);

          PlayerPrefs.SetString("Owned Shotgun Skins", PlayerPrefs.GetString("Owned Shotgun Skins") + "Cubex,");
          ShowEquipButton();
        }
      }
    }

    // Charges 4000, 8000, 16000 and 32000, the same values SelectSkin shows for Revolver.
    if (lastSelectedWeaponName == "Revolver")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Revolver", 0);
      }
      else if (lastSelectedSkinName == "Elite")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 4000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 4000);

          PlayerPrefs.SetString("Owned Revolver Skins", PlayerPrefs.GetString("Owned Revolver Skins") + "Elite,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Rage")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned Revolver Skins", PlayerPrefs.GetString("Owned Revolver Skins") + "Rage,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Golden")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 16000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 16000);

          PlayerPrefs.SetString("Owned Revolver Skins", PlayerPrefs.GetString("Owned Revolver Skins") + "Golden,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Heat")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 32000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 32000);

          PlayerPrefs.SetString("Owned Revolver Skins", PlayerPrefs.GetString("Owned Revolver Skins") + "Heat,");
          ShowEquipButton();
        }
      }
    }

    // Charges 6000, 12000, 20000 and 38000, the same values SelectSkin shows for Sks.
    if (lastSelectedWeaponName == "Sks")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Sks", 0);
      }
      else if (lastSelectedSkinName == "Lime")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 6000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 6000);

          PlayerPrefs.SetString("Owned Sks Skins", PlayerPrefs.GetString("Owned Sks Skins") + "Lime,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Tan")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 12000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 12000);

          PlayerPrefs.SetString("Owned Sks Skins", PlayerPrefs.GetString("Owned Sks Skins") + "Tan,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Golden")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 20000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 20000);

          PlayerPrefs.SetString("Owned Sks Skins", PlayerPrefs.GetString("Owned Sks Skins") + "Golden,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Raster")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 38000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 38000);

          PlayerPrefs.SetString("Owned Sks Skins", PlayerPrefs.GetString("Owned Sks Skins") + "Raster,");
          ShowEquipButton();
        }
      }
    }

    // Charges 8000, 18000, 32000 and 48000, the same values SelectSkin shows for As Val.
    if (lastSelectedWeaponName == "As Val")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("As Val", 0);
      }
      else if (lastSelectedSkinName == "Water")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);

          PlayerPrefs.SetString("Owned As Val Skins", PlayerPrefs.GetString("Owned As Val Skins") + "Water,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Tan")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);

          PlayerPrefs.SetString("Owned As Val Skins", PlayerPrefs.GetString("Owned As Val Skins") + "Tan,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 32000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 32000);

          PlayerPrefs.SetString("Owned As Val Skins", PlayerPrefs.GetString("Owned As Val Skins") + "Ghost,");
          ShowEquipButton();
        }
      }
      else if (lastSelectedSkinName == "Elite")
      {
        if (ZPlayerPrefs.GetInt("BC Coins") >= 48000)
        {
          ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 48000);

          PlayerPrefs.SetString("Owned As Val Skins", PlayerPrefs.GetString("Owned As Val Skins") + "Elite,");
          ShowEquipButton();
        }
      }
    }

    // Plays whether or not a purchase went through, so the player hears feedback even when coins
    // are short.
    GetComponent<MenuManager>().ClickSound();
  }

  /// <summary>
  /// Hides every weapon, every skin panel and both buttons. It leaves the last selected names and
  /// the renderer materials unchanged, so a previewed material is still set the next time that
  /// weapon is shown.
  /// </summary>
  public void ResetWeapons()
  {
    foreach (GameObject weapon in weapons)
    {
      weapon.SetActive(false);
    }

    foreach (GameObject weaponSkin in weaponSkins)
    {
      weaponSkin.SetActive(false);
    }

    buyButton.SetActive(false);
    equipButton.SetActive(false);
  }

  /// <summary>
  /// Builds the key "Owned " + weaponName + " Skins", for example "Owned Sniper Rifle Skins",
  /// splits the stored list on commas and returns true on the first exact, case-sensitive match. If
  /// "Forest,Golden," is stored, "Golden" returns true and "Urban" returns false.
  /// </summary>
  public bool IsPurchased(string weaponName, string skinName)
  {
    string[] purchasedSkins = PlayerPrefs.GetString("Owned " + weaponName + " Skins").Split(char.Parse(","));

    foreach (string purchasedSkin in purchasedSkins)
    {
      if (skinName == purchasedSkin)
        return true;
    }

    return false;
  }

  /// <summary>
  /// Maps the selected skin to the index of its material in SelectSkin and stores that index under
  /// the weapon name plus "Skin". For example, "Revolver,Rage" stores 2 under "RevolverSkin". No
  /// ownership check happens here; SelectSkin shows the equip button only for Default or owned
  /// skins.
  /// </summary>
  public void EquipSkin()
  {
    if (lastSelectedWeaponName == "Ak-47")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 1);
      }
      else if (lastSelectedSkinName == "Urban")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 2);
      }
      else if (lastSelectedSkinName == "Golden")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 3);
      }
      else if (lastSelectedSkinName == "Veteran")
      {
        PlayerPrefs.SetInt("Ak-47Skin", 4);
      }
    }

    // The M-16 indices 0 to 4 must stay in the order of M16Skins, or the saved number will point
    // at a different material.
    if (lastSelectedWeaponName == "M-16")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("M-16Skin", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        PlayerPrefs.SetInt("M-16Skin", 1);
      }
      else if (lastSelectedSkinName == "Vulcan")
      {
        PlayerPrefs.SetInt("M-16Skin", 2);
      }
      else if (lastSelectedSkinName == "Water")
      {
        PlayerPrefs.SetInt("M-16Skin", 3);
      }
      else if (lastSelectedSkinName == "Sporting")
      {
        PlayerPrefs.SetInt("M-16Skin", 4);
      }
    }

    // The Ump-45 indices follow umpSkins: Rust 1, Wild 2, Vector 3, Ghost 4.
    if (lastSelectedWeaponName == "Ump-45")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 0);
      }
      else if (lastSelectedSkinName == "Rust")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 1);
      }
      else if (lastSelectedSkinName == "Wild")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 2);
      }
      else if (lastSelectedSkinName == "Vector")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 3);
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        PlayerPrefs.SetInt("Ump-45Skin", 4);
      }
    }

    // The key keeps the weapon name's space, giving "Sniper RifleSkin".
    if (lastSelectedWeaponName == "Sniper Rifle")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 0);
      }
      else if (lastSelectedSkinName == "Polymer")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 1);
      }
      else if (lastSelectedSkinName == "Carbon")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 2);
      }
      else if (lastSelectedSkinName == "Snake")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 3);
      }
      else if (lastSelectedSkinName == "Hex")
      {
        PlayerPrefs.SetInt("Sniper RifleSkin", 4);
      }
    }

    // M1911 uses indices 0 to 3 only, matching its four materials.
    if (lastSelectedWeaponName == "M1911")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("M1911Skin", 0);
      }
      else if (lastSelectedSkinName == "Elite")
      {
        PlayerPrefs.SetInt("M1911Skin", 1);
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        PlayerPrefs.SetInt("M1911Skin", 2);
      }
      else if (lastSelectedSkinName == "Golden")
      {
        PlayerPrefs.SetInt("M1911Skin", 3);
      }
    }

    // The Shotgun indices follow shotgunSkins: Forest 1, Veteran 2, Sporting 3, Cubex 4.
    if (lastSelectedWeaponName == "Shotgun")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("ShotgunSkin", 0);
      }
      else if (lastSelectedSkinName == "Forest")
      {
        PlayerPrefs.SetInt("ShotgunSkin", 1);
      }
      else if (lastSelectedSkinName == "Veteran")
      {
        PlayerPrefs.SetInt("ShotgunSkin", 2);
      }
      else if (lastSelectedSkinName == "Sporting")
      {
        PlayerPrefs.SetInt("ShotgunSkin", 3);
      }
      else if (lastSelectedSkinName == "Cubex")
      {
        PlayerPrefs.SetInt("ShotgunSkin", 4);
      }
    }

    // The Revolver indices follow revolverSkins: Elite 1, Rage 2, Golden 3, Heat 4.
    if (lastSelectedWeaponName == "Revolver")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("RevolverSkin", 0);
      }
      else if (lastSelectedSkinName == "Elite")
      {
        PlayerPrefs.SetInt("RevolverSkin", 1);
      }
      else if (lastSelectedSkinName == "Rage")
      {
        PlayerPrefs.SetInt("RevolverSkin", 2);
      }
      else if (lastSelectedSkinName == "Golden")
      {
        PlayerPrefs.SetInt("RevolverSkin", 3);
      }
      else if (lastSelectedSkinName == "Heat")
      {
        PlayerPrefs.SetInt("RevolverSkin", 4);
      }
    }

    // The Sks indices follow sksSkins: Lime 1, Tan 2, Golden 3, Raster 4.
    if (lastSelectedWeaponName == "Sks")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("SksSkin", 0);
      }
      else if (lastSelectedSkinName == "Lime")
      {
        PlayerPrefs.SetInt("SksSkin", 1);
      }
      else if (lastSelectedSkinName == "Tan")
      {
        PlayerPrefs.SetInt("SksSkin", 2);
      }
      else if (lastSelectedSkinName == "Golden")
      {
        PlayerPrefs.SetInt("SksSkin", 3);
      }
      else if (lastSelectedSkinName == "Raster")
      {
        PlayerPrefs.SetInt("SksSkin", 4);
      }
    }

    // The key keeps the weapon name's space, giving "As ValSkin". Elite is stored as 4, matching
    // asValSkins[4].
    if (lastSelectedWeaponName == "As Val")
    {
      if (lastSelectedSkinName == "Default")
      {
        PlayerPrefs.SetInt("As ValSkin", 0);
      }
      else if (lastSelectedSkinName == "Water")
      {
        PlayerPrefs.SetInt("As ValSkin", 1);
      }
      else if (lastSelectedSkinName == "Tan")
      {
        PlayerPrefs.SetInt("As ValSkin", 2);
      }
      else if (lastSelectedSkinName == "Ghost")
      {
        PlayerPrefs.SetInt("As ValSkin", 3);
      }
      else if (lastSelectedSkinName == "Elite")
      {
        PlayerPrefs.SetInt("As ValSkin", 4);
      }
    }

    // Plays even when the stored pair matched nothing and no index was written.
    GetComponent<MenuManager>().ClickSound();
  }
}
