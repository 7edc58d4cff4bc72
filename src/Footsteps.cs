/*
 * Plays footstep sounds at a walk or run interval while the character moves on the ground and is
 * not crouching. It picks grass or concrete clips based on the surface below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Footsteps : MonoBehaviour {

    public AudioClip[] grassSteps;
    public AudioClip[] concreteSteps;

    public float walkRate;
    public float runRate;
    public float factor;

    float currentRate;
    bool step;

    CharacterController controller;
    ControlManager control;

    void Start() {
        currentRate = walkRate;
        step = true;

        controller = GetComponent<CharacterController>();
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
    }


    void Update() {
        if(control.runPressed) {
            if(factor != 0f) {
                // The interval is the rate divided by factor, so runRate 0.6 with factor 2 gives
                // 0.3 s. A factor of 0 keeps the last interval.
                currentRate = runRate / factor;
            }
        } else {
            if(factor != 0) {
                currentRate = walkRate / factor;
            }
        }

        if (controller.velocity.magnitude > 0f && controller.isGrounded && !control.crouching && step) {
            Footstep();
            StartCoroutine(NextStep());
        }
    }


    /// <summary>
    /// step blocks new footsteps until the wait ends, and the wait uses the interval in force when
    /// the step played.
    /// </summary>
    IEnumerator NextStep() {
        step = false;
        yield return new WaitForSeconds(currentRate);
        step = true;
    }


    void Footstep() {
        AudioSource audio = GetComponent<AudioSource>();

        RaycastHit hit;

        if(Physics.Raycast(transform.position, Vector3.down, out hit)) {
            if(hit.transform.tag == "Terrain") {
                int mainTexture = TerrainSurface.GetMainTexture(transform.position);
				// On terrain, main texture indices 2 and 3 play concrete clips and all others play
				// grass; other ground plays concrete. If the ray hits nothing, the clip is left
				// unchanged.
				if(mainTexture == 2 || mainTexture == 3) {
					audio.clip = concreteSteps[Random.Range(0, concreteSteps.Length)];
				} else {
					audio.clip = grassSteps[Random.Range(0, grassSteps.Length)];
				}
            } else {
                audio.clip = concreteSteps[Random.Range(0, concreteSteps.Length)];
            }
        }
        
        audio.volume = 0.4f;
        audio.minDistance = 1f;
        audio.maxDistance = 16f;
        audio.Play();
    }
}
