/*
 * Shows armour icons for the local player's gear. gear.x drives the chestplate icons and gear.y
 * the helmet icons, where 0 means none, 1 normal and 2 heavy.
 */
using UnityEngine;

public class EquipmentManager : MonoBehaviour {

    public GameObject chestplateIcon;
    public GameObject heavyChestplateIcon;

    public GameObject helmetIcon;
    public GameObject heavyHelmetIcon;

    GameManager manager;
    Player player;

    void Start () {
        manager = GetComponent<GameManager>();

        // The player is resolved only here, so if localPlayer is still null at Start, the icons
        // are never updated.
        if (manager.localPlayer != null) {
            player = manager.localPlayer.GetComponent<Player>();
        }
    }

    void Update () {
        if (player != null) {
            // Values other than 0, 1 or 2 leave the icons as they were.
            if (player.gear.x == 0f) {
                chestplateIcon.SetActive(false);
                heavyChestplateIcon.SetActive(false);
            } else if (player.gear.x == 1f) {
                chestplateIcon.SetActive(true);
                heavyChestplateIcon.SetActive(false);
            } else if (player.gear.x == 2f) {
                chestplateIcon.SetActive(false);
                heavyChestplateIcon.SetActive(true);
            }

            if (player.gear.y == 0f) {
                helmetIcon.SetActive(false);
                heavyHelmetIcon.SetActive(false);
            } else if (player.gear.y == 1f) {
                helmetIcon.SetActive(true);
                heavyHelmetIcon.SetActive(false);
            } else if (player.gear.y == 2f) {
                helmetIcon.SetActive(false);
                heavyHelmetIcon.SetActive(true);
            }
        }
    }
}
