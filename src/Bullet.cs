/*
 * Drives a fired projectile. Each physics step it raycasts along the path travelled since the
 * previous step, so a fast bullet cannot skip past thin colliders. A hit on a character deals
 * damage by body part and armour, updates kill and headshot stats and the hit marker through
 * GameManager, and calls Damage on the Bot. Any other hit spawns a surface-specific impact effect.
 * Normal bullets stop at the first hit, and piercing ones continue through some surfaces with
 * halved damage.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    public enum BulletType {
        Normal,
        Piercing
    }

    public BulletType bulletType;
    public float lifeTime;
    public int damage;
    public int force;
    public LayerMask layerMask;
    public GameObject bulletHole;
    public GameObject dirtBulletHole;
    public GameObject concreteBulletHole;
    public GameObject metalBulletHole;
	public GameObject blood;

    public Transform halo;
	
	public int maxPiercingCount;
    public float piercingDirectionChangeFactor;
    public float farImpactTime;

    private GameManager manager;
    private Vector3 haloScale;

    private float time;
    private float minimumExtent;
    private float partialExtent;
    private float sqrMinimumExtent;
    private Vector3 previousPosition;
    private Rigidbody rigidBody;
    private Collider currentCollider;
    private int hitCount;

    void Start() {
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        rigidBody = GetComponent<Rigidbody>();
        currentCollider = GetComponent<Collider>();
        previousPosition = rigidBody.position;
        // The collider's smallest half-size sets how far the bullet must move in one step before a
        // sweep is needed. For example, extents (0.05, 0.05, 0.2) give minimumExtent 0.05,
        // sqrMinimumExtent 0.0025 and partialExtent 0.045.
        minimumExtent = Mathf.Min(Mathf.Min(currentCollider.bounds.extents.x, currentCollider.bounds.extents.y), currentCollider.bounds.extents.z);
        partialExtent = minimumExtent * 0.9f;
        sqrMinimumExtent = minimumExtent * minimumExtent;

        Destroy(gameObject, lifeTime);
        
        // The halo starts at zero scale, and FixedUpdate grows it back to its authored size.
        if (halo != null) {
            haloScale = halo.localScale;
            halo.localScale = Vector3.zero;
        }

        time = 0f;
    }


    void FixedUpdate() {
        if(halo != null) {
            halo.localScale = Vector3.Lerp(halo.localScale, haloScale, Time.deltaTime * 4f);
        }

        // In FixedUpdate, Time.deltaTime is the fixed step, so time closes a fixed share of its
        // gap to 1 each step. For example, farImpactTime 1 and a 0.02 s step give time = 1 -
        // 0.98^n, which passes 0.9 after about 114 steps, roughly 2.3 s. Impacts after that are
        // flagged as far.
        time = Mathf.Lerp(time, 1f, Time.deltaTime * farImpactTime);

        Vector3 movementDirection = rigidBody.position - previousPosition;
        float movementSqrDistance = movementDirection.sqrMagnitude;

        // Moves shorter than the smallest extent are left to the collider; longer ones are swept
        // from previousPosition over the full distance moved.
        if (movementSqrDistance > sqrMinimumExtent) {

            float movementDistance = Mathf.Sqrt(movementSqrDistance);
            RaycastHit hit;

            if (Physics.Raycast(previousPosition, movementDirection, out hit, movementDistance, layerMask.value)) {

                if (!hit.collider) {
                    return;
                }

                // Characters are recognised by the root's tag and get blood, never a bullet hole.
                // Damage is applied only while health is above 0.
                if(hit.transform.root.tag == "Player") {
                    Bot enemy = hit.transform.root.GetComponent<Bot>();
                    Blood(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));

                    if(enemy.health > 0) {
                        int hitDamage = 0;
                        string hitPart = hit.transform.name;
                        bool decreaseSpeed = false;

                        // With a base damage of 25: a heavy helmet gives 25, a helmet gives
                        // (int)(25 * 1.2) = 30, and no helmet gives 50.
                        if (hit.transform.name == "Head") {
                            if(enemy.heavyHelmet.activeInHierarchy) {
                                hitDamage = this.damage;
                            } else if(enemy.helmet.activeInHierarchy) {
                                hitDamage = (int)(this.damage * 1.2f);
                            } else {
                                hitDamage = this.damage * 2;
                            }
                            
                            manager.StartCoroutine(manager.HitPlayerHeadshotSound());
                            manager.StartCoroutine(manager.ShowHitMarker(Color.red));
                            ZPlayerPrefs.SetInt("Headshots", ZPlayerPrefs.GetInt("Headshots") + 1);
					        ZPlayerPrefs.Save();
                        }
                        else if(hit.transform.name == "Spine" || hit.transform.name == "Middle Spine") {
                            // With a base damage of 25: a heavy plate gives 25 / 2 = 12, a plate
                            // gives (int)(25 / 1.2) = 20, and no plate gives 25.
                            if(enemy.heavyChestPlate.activeInHierarchy) {
                                hitDamage = this.damage / 2;
                            } else if (enemy.chestPlate.activeInHierarchy) {
                                hitDamage = (int)(this.damage / 1.2f);
                            } else {
                                hitDamage = this.damage;
                            }
                            
                            manager.StartCoroutine(manager.HitPlayerSound());
                            manager.StartCoroutine(manager.ShowHitMarker(Color.white));
                        }
                        else {
                            // Any other body part takes half damage. Legs and knees also slow the
                            // target, but only when base damage is above 30.
                            hitDamage = this.damage / 2;

                            if ((hit.transform.name.Contains("Leg") || hit.transform.name.Contains("Knee")) && this.damage > 30) {
                                decreaseSpeed = true;
                            }
                            
                            manager.StartCoroutine(manager.HitPlayerSound());
                            manager.StartCoroutine(manager.ShowHitMarker(Color.white));
                        }
                        
                        //Kill Enemy
                        if(enemy.health <= hitDamage) {
                            manager.playersKilled += 1;
                            manager.ShowKillFeed(enemy.username);
					        ZPlayerPrefs.SetInt("Players Killed", ZPlayerPrefs.GetInt("Players Killed") + 1);
					        ZPlayerPrefs.Save();
                        }
                        
                        hit.transform.root.GetComponent<Bot>().Damage(hitDamage, hitPart, transform.forward, force, decreaseSpeed);
                    }
                }
                else if(hit.transform.tag == "Terrain") {
                    DirtBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                }
                else if(hit.transform.tag == "Concrete") {
                    ConcreteBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                }
                else if(hit.transform.tag == "Metal") {
                    MetalBulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                }  
                else {
                    BulletHole(hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                }
			    
                switch (bulletType)
                {
                    case BulletType.Normal:

                        // Stopping pulls the bullet back from the hit point by partialExtent along
                        // its path, so it rests just in front of the surface.
                        rigidBody.position = hit.point - (movementDirection / movementDistance) * partialExtent;
                        Destroy(gameObject);
                        break;

                    case BulletType.Piercing:
                        // Piercing continues only through objects tagged Bullet Penetrable or
                        // Terrain and through characters; anything else stops the bullet like a
                        // normal one.
                        if(hit.transform.tag == "Bullet Penetrable" || hit.transform.tag == "Terrain" || hit.transform.root.tag == "Player") {
                            // hitCount counts earlier hits, so with maxPiercingCount 2 the first
                            // two hits pierce and the third stops the bullet.
                            if(hitCount > maxPiercingCount - 1) {
                                rigidBody.position = hit.point - (movementDirection / movementDistance) * partialExtent;
                                Destroy(gameObject);
                            } else {
                                // Passing through adds a tenth of the current velocity plus a
                                // random offset of up to piercingDirectionChangeFactor on each
                                // axis. It also halves damage for later hits, so 40 becomes 20 and
                                // then 10.
                                Vector3 velocity = (rigidBody.velocity * 0.1f);
                                velocity.x += Random.Range(-piercingDirectionChangeFactor, piercingDirectionChangeFactor);
                                velocity.y += Random.Range(-piercingDirectionChangeFactor, piercingDirectionChangeFactor);
                                velocity.z += Random.Range(-piercingDirectionChangeFactor, piercingDirectionChangeFactor);
                                damage /= 2;
                                rigidBody.AddForce(velocity, ForceMode.VelocityChange);
                            }
                        } else {
                           rigidBody.position = hit.point - (movementDirection / movementDistance) * partialExtent;
                           Destroy(gameObject);
                        }
                        break;
                }
			    
                hitCount++;
            }
        }

        // This is updated every step, even when no raycast ran, so the next sweep starts where
        // this step ended.
        previousPosition = rigidBody.position;
    }


    void IgnoreLayers() {
        uint diff = (uint)layerMask.value;
        int i = 31;

        while (diff > 0) {
            if ((diff >> i) > 0) {
                diff = ((diff << (32 - i)) >> (32 - i));
                Physics.IgnoreLayerCollision(gameObject.layer, i);
            }

            i -= 1;
        }
    }

    /// <summary>
    /// Each impact spawner aligns the effect's up axis with the hit normal, scales it randomly and
    /// spins it by a random angle about that normal. farImpact is set right after Instantiate and
    /// before the effect's Start runs, so BulletParticle sees it when it picks a sound. Effects are
    /// removed after 5 s.
    /// </summary>
    void BulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(bulletHole, position, rotation);

        if(time > 0.9f) {
            hole.GetComponent<BulletParticle>().farImpact = true;
        }
        
        hole.transform.localScale *= Random.Range(0.8f, 1.2f);
        hole.transform.Rotate(0f, Random.Range(-180, 180), 0f);
        Destroy(hole, 5f);
    }

    void DirtBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(dirtBulletHole, position, rotation);

        if(time > 0.9f) {
            hole.GetComponent<BulletParticle>().farImpact = true;
        }

        hole.transform.localScale *= Random.Range(1f, 2f);
        hole.transform.Rotate(0f, Random.Range(-180, 180), 0f);
        Destroy(hole, 5f);
    }

    void ConcreteBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(concreteBulletHole, position, rotation);

        if(time > 0.9f) {
            hole.GetComponent<BulletParticle>().farImpact = true;
        }

        hole.transform.localScale *= Random.Range(1f, 2f);
        hole.transform.Rotate(0f, Random.Range(-180, 180), 0f);
        Destroy(hole, 5f);
    }

    void MetalBulletHole(Vector3 position, Quaternion rotation) {
        GameObject hole = Instantiate(metalBulletHole, position, rotation);

        if(time > 0.9f) {
            hole.GetComponent<BulletParticle>().farImpact = true;
        }

        hole.transform.localScale *= Random.Range(0.8f, 1.2f);
        hole.transform.Rotate(0f, Random.Range(-180, 180), 0f);
        Destroy(hole, 5f);
    }

    /// <summary>
    /// Blood uses the same normal-aligned rotation but no random scale or spin, and it lasts 1 s.
    /// </summary>
    void Blood(Vector3 position, Quaternion rotation) {
        GameObject b = Instantiate(blood, position, rotation);
        Destroy(b, 1f);
    }
}
