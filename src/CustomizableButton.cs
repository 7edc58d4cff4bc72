/*
 * Lets players drag a HUD button while customisation is on, and keeps its position in PlayerPrefs
 * under the object's name plus " Position".
 */
using System.Globalization;
using UnityEngine;

public class CustomizableButton : MonoBehaviour
{
    public GameManager manager;
    public Vector2 defaultPosition;


    void Start() {
        if (PlayerPrefs.HasKey(transform.name + " Position")) {
            LoadPosition();
        }
    }


    public void Drag() {
        if (manager.hudCustomization) {
            transform.position = Input.GetTouch(0).position;
            SavePosition();
        }
    }


    public void ResetPosition() {
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(defaultPosition.x, defaultPosition.y, 0f);
        SavePosition();
    }


    void SavePosition() {
        // The position is stored as "x,y" with the invariant culture, so the decimal point is a
        // dot and cannot clash with the comma separator. LoadPosition parses it the same way, so
        // "120.5,-40" gives (120.5, -40, 0).
        string pos = transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + transform.localPosition.y.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(transform.name + " Position", pos);
    }


    void LoadPosition() {
        string[] pos = PlayerPrefs.GetString(transform.name + " Position").Split(","[0]);
        Vector3 position = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), 0f);
        transform.localPosition = position;
    }
}
