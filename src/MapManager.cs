/*
 * Places the full-map and minimap markers from the x/z world positions of the local player and the
 * gas object, one world unit per UI unit. It gets GameManager from the same object and caches the
 * player and gas transforms once GameManager provides them. The safe-area markers stay hidden
 * until a gas object exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour {

    public RectTransform map;
    public RectTransform playerMarker;
    public RectTransform safeAreaMarker;
    public RectTransform miniMap;
    public RectTransform miniMapSafeAreaMarker;

    private GameManager manager;
    private Transform localPlayer;
    private Transform localGas;

    private void Start() {
        manager = GetComponent<GameManager>();
    }

    private void Update() {

        // Runs on even frames only, which halves the cost; the markers lag by at most one frame.
        if (Time.frameCount % 2 == 0) {

            if (localPlayer == null && manager.localPlayer != null) localPlayer = manager.localPlayer.transform;

            if (localGas == null && manager.localGas != null) localGas = manager.localGas.transform;

            if (localGas == null) {
                safeAreaMarker.GetComponent<Image>().enabled = false;
                miniMapSafeAreaMarker.GetComponent<Image>().enabled = false;
            } else {
                safeAreaMarker.GetComponent<Image>().enabled = true;
                miniMapSafeAreaMarker.GetComponent<Image>().enabled = true;
            }

            if (localPlayer != null) {
                Vector3 pos = localPlayer.position;
                Vector2 pos2D = new Vector2(pos.x, pos.z);

                playerMarker.anchoredPosition = pos2D;
                // The minimap content moves opposite to the player, so the player stays at its
                // centre. A player at (100, 50) shifts it to (-100, -50).
                miniMap.anchoredPosition = -pos2D;
            }

            if (localGas != null) {
                Vector3 gasPos = localGas.position;
                Vector2 gasPos2D = new Vector2(gasPos.x, gasPos.z);

                Vector3 playerPos = localPlayer.position;
                Vector2 playerPos2D = new Vector2(playerPos.x, playerPos.z);

                safeAreaMarker.anchoredPosition = gasPos2D;
                // The minimap marker is placed relative to the player, to match the shifted
                // minimap content.
                miniMapSafeAreaMarker.anchoredPosition = gasPos2D - playerPos2D;
            }
        }
    }
}
