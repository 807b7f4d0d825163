/*
 * Swings the object about its Z axis between +MaxRotation and -MaxRotation, Frequency full cycles
 * per second.
 */
using UnityEngine;

namespace Assets.Minigames.Dinosaurs.TowerBuilder2.Scripts
{
    public class Pendulum : MonoBehaviour
    {
        [Range(0, 3)]
        public float Frequency = 1f;
        [Range(0, 90)]
        public float MaxRotation = 13.5f;

        private float _currentTime;
 
        protected void Update()
        {
            // The sine is remapped to 0..1, so at time zero the value is 0.5 and the swing starts
            // upright.
            var lerpValue = (Mathf.Sin(_currentTime * Frequency* Mathf.PI * 2) + 1) / 2;
            transform.eulerAngles = new Vector3(0, 0, Mathf.Lerp(MaxRotation, -MaxRotation, lerpValue));
            _currentTime += Time.deltaTime;
        }


    }
}
