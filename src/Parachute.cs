/*
 * Shows the parachute model from the start and keeps its looping sound and the arms active until
 * the CharacterController first reports being grounded. It then hides both and sets landed, which
 * Look and Movement read.
 */
using UnityEngine;

public class Parachute : MonoBehaviour {

    public GameObject parachute;
    public GameObject arms;

    public AudioClip parachuteSound;

    public bool landed;

    private CharacterController controller;

    private void Start() {
        controller = GetComponent<CharacterController>();
        landed = false;

        OpenParachute();
    }

    private void Update() {

        // Only Start sets landed to false, so one ground contact ends the descent for good.
        if (controller.isGrounded) {
            CloseParachute();
            landed = true;
        }

        if (!landed && parachuteSound != null) {
            AudioSource audioSource = GetComponent<AudioSource>();
            audioSource.clip = parachuteSound;
            audioSource.volume = 1.0f;
            audioSource.loop = true;

            if (!audioSource.isPlaying) {
                audioSource.Play();
            }

            if (arms != null) {
                arms.SetActive(true);
            }

        } else if (parachuteSound != null) {
            AudioSource audioSource = GetComponent<AudioSource>();
            // Looping is switched off instead of stopping the source, so the current clip plays to
            // its end once.
            audioSource.loop = false;

            if (arms != null) {
                arms.SetActive(false);
            }
        }
    }

    private void OpenParachute() {
        if (parachute != null) {
            parachute.SetActive(true);
        }
    }

    private void CloseParachute() {
        if (parachute != null) {
            parachute.SetActive(false);
        }
    }
}
