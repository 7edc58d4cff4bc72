/*
 * Spins this object about its vertical axis while a single finger drags horizontally, opposite to
 * the drag direction.
 */
using UnityEngine;

public class RotateGesture : MonoBehaviour
{
    private void Update()
    {
        if (Input.touchCount == 1 )
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                float delta = touch.deltaPosition.x;
                transform.Rotate(0, -delta * Time.deltaTime * 8, 0);
            }
        }
    }
}
