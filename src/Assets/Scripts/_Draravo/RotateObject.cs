/*
 * Spins the object about its own up axis at _speed degrees per second, independent of frame rate.
 */
using UnityEngine;


namespace UnityBootCamp_prototype_rotation
{
    public class RotateObject : MonoBehaviour
    {
        [SerializeField] float _speed = 10f;


        private void Update()
        {
            transform.Rotate(Vector3.up, Time.deltaTime * _speed);
        }
    }
}
