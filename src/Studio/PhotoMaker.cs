/*
 * Turns a scene object around the world up axis by the horizontal input each frame. On Space it
 * saves a screenshot to the first unused numbered file name.
 */
using UnityEngine;
using System.IO;

namespace Studio {
    public class PhotoMaker : MonoBehaviour {
        Transform target;

        void Start() {
            target = FindObjectOfType<Renderer>().transform;
            // Rotates the parent of the first Renderer found when it has one, so that the whole
            // hierarchy turns.
            target = target.parent ?? target;
        }

        void Update() {
            if (Input.GetKeyDown(KeyCode.Space)) {
                MakePhoto();
            }

            target.Rotate(Vector3.up, Input.GetAxis("Horizontal"));
        }

        void MakePhoto() {
            int version = 0;
            string name = target.name, path = "ForAlex/" + name + ".png";

            // Tries suffixes 00, 01 and so on: if _00 and _01 exist, _02 is used and version ends
            // at 3, so the log prints 2.
            do {
                path = "ForAlex/" + name + "_" + (version++).ToString().PadLeft(2, '0') + ".png";
            }
            while (File.Exists(path));

            ScreenCapture.CaptureScreenshot(path);
            Debug.Log("Photo of id = " + (version - 1) + " has been made.");
        }
    }
}
