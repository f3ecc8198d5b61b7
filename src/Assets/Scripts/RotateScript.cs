/*
 * Spins the object around its local Z axis at _speed degrees per second, which is 50 by default.
 */
using UnityEngine;

public class RotateScript : MonoBehaviour
{
    Transform _transform;
    [SerializeField]
    float _speed = 50f;
    private void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    void Update()
    {
        _transform.Rotate(Vector3.forward, Time.deltaTime * _speed);
    }
}
