using UnityEngine;

public class WaitingRotater : MonoBehaviour
{
    private float rotateSpeed = -0.4f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // At the default 0.02 s fixed step this turns -20 degrees per second.
        transform.Rotate(Vector3.forward * rotateSpeed);
    }
}
