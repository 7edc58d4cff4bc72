/*
 * Copies targetBone's world rotation onto bone every frame.
 */
using UnityEngine;

public class FollowRotation : MonoBehaviour {

    public Transform bone;
    public Transform targetBone;

    void Update () {
        bone.transform.rotation = targetBone.transform.rotation;
    }
}
