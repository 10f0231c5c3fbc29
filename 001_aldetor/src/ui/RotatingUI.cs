/*
 * Spins the object every frame; Rotation gives degrees per second around each axis.
 */
using UnityEngine;

namespace aldetor.ui {
    public class RotatingUI : MonoBehaviour {
        public Vector3 Rotation;

        private void Update() {
            float dt = Time.deltaTime;

            transform.rotation *= Quaternion.Euler(Rotation * dt);
        }
    }
}
