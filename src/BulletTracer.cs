using UnityEngine;

/// <summary>
/// A bot shot's visible tracer. It flies along direction at speed and is removed after lifeTime.
/// </summary>
public class BulletTracer : MonoBehaviour {

    public float speed;
    public float lifeTime;

    [HideInInspector]
    public Vector3 direction;

    void Start() {
        Destroy(gameObject, lifeTime);
    }

    void Update() {
        transform.position += direction.normalized * speed * Time.deltaTime;
    }
}
