/*
 * Animates four crosshair arms that spread apart when spread is added and close again when the
 * player stops shooting. value is the spread radius, clamped to radiusRange each frame. Each arm
 * eases toward its start position pushed outward by value.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour {

    public float damping;
    public Vector2 radiusRange;

    private float value;

    private RectTransform top;
    private RectTransform left;
    private RectTransform right;
    private RectTransform bottom;

    private Vector3 topDefaultPosition;
    private Vector3 leftDefaultPosition;
    private Vector3 rightDefaultPosition;
    private Vector3 bottomDefaultPosition;

    GameManager manager;


    void Start() {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();

        // The children must be ordered top, left, right, bottom.
        top = transform.GetChild(0).GetComponent<RectTransform>();
        left = transform.GetChild(1).GetComponent<RectTransform>();
        right = transform.GetChild(2).GetComponent<RectTransform>();
        bottom = transform.GetChild(3).GetComponent<RectTransform>();
        topDefaultPosition = top.localPosition;
        leftDefaultPosition = left.localPosition;
        rightDefaultPosition = right.localPosition;
        bottomDefaultPosition = bottom.localPosition;
    }


    void Update() {
        // Clamping happens only here, so AddSpread can push value past the range until the next
        // frame. For example, with range (10, 40), a value of 35 plus 10 gives 45, which is
        // clamped to 40.
        value = Mathf.Clamp(value, radiusRange.x, radiusRange.y);

        if (value > radiusRange.x && !manager.PlayerShooting()) {
            value = Mathf.Lerp(value, radiusRange.x, Time.deltaTime * damping);
        }

        // Each arm's target keeps only its own axis and sets the other coordinates to 0. For
        // example, top with default y 20 and value 40 heads for (0, 60, 0).
        top.localPosition = Vector3.Lerp(top.localPosition, new Vector3(0f, topDefaultPosition.y + value, 0f), Time.deltaTime * damping);
        left.localPosition = Vector3.Lerp(left.localPosition, new Vector3(leftDefaultPosition.x - value, 0f, 0f), Time.deltaTime * damping);
        right.localPosition = Vector3.Lerp(right.localPosition, new Vector3(rightDefaultPosition.x + value, 0f, 0f), Time.deltaTime * damping);
        bottom.localPosition = Vector3.Lerp(bottom.localPosition, new Vector3(0f, bottomDefaultPosition.y - value, 0f), Time.deltaTime * damping);
    }


    public void SetRadiusRange(Vector2 range) {
        radiusRange = range;
    }


    public void SetColor(Color color) {
        top.GetComponent<UnityEngine.UI.Image>().color = color;
        left.GetComponent<UnityEngine.UI.Image>().color = color;
        right.GetComponent<UnityEngine.UI.Image>().color = color;
        bottom.GetComponent<UnityEngine.UI.Image>().color = color;
    }


    public void AddSpread(float factor) {
        value += factor;
    }
}
