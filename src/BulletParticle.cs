/*
 * Picks and plays one impact sound when the effect spawns, based on the farImpact flag that Bullet
 * sets.
 */
using UnityEngine;

public class BulletParticle : MonoBehaviour
{
    public AudioClip bulletImpactSound;
    public AudioClip bulletImpactFarSound;
    public AudioClip bulletSnapSound;

    public bool farImpact = false;


    void Start() {
        // For far impacts, a first draw above 0.2 (about 80%) plays the far sound. Otherwise a
        // second draw picks snap above 0.36 or a plain impact, about 12.8% and 7.2% overall. Near
        // impacts play snap about 64% of the time and impact about 36%.
        if(farImpact) {
            if(Random.value > 0.2f) {
                FarImpactSound();
            } else if(Random.value > 0.36f) {
                SnapSound();
            } else {
                ImpactSound();
            }
        } else {
            if(Random.value > 0.36f) {
                SnapSound();
            } else {
                ImpactSound();
            }
        }
    }


    void ImpactSound() {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = bulletImpactSound;
        source.minDistance = 1f;
        source.maxDistance = 10f;
        source.pitch = Random.Range(0.8f, 1f);
        source.Play();
    }

    void FarImpactSound() {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = bulletImpactFarSound;
        source.minDistance = 1f;
        // The far sound stays audible up to 200 units, against 10 for impact and 20 for snap.
        source.maxDistance = 200f;
        source.pitch = Random.Range(0.6f, 1f);
        source.Play();
    }

    void SnapSound() {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = bulletSnapSound;
        source.minDistance = 1f;
        source.maxDistance = 20f;
        source.pitch = Random.Range(0.8f, 1.2f);
        source.Play();
    }
}
