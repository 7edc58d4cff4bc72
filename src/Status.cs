/*
 * Caps the frame rate at 60 and draws a frame rate, computed from the last frame's duration, in
 * the top-left corner.
 */
using UnityEngine;

    public class Status : MonoBehaviour
    {
        private void Start()
        {
            Application.targetFrameRate = 60;
        }

        private void OnGUI()
        {
            GUI.Label(new Rect(0, 0, 100, 100), ((int)(1 / Time.deltaTime)).ToString());
        }
    }
