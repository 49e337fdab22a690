using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkTargetController : MonoBehaviour {
    public Rigidbody rb;
    Vector3 rotForce;
    public Vector3 movementForce = new Vector3(5.0f, 0, 0);
    public GameNetworkController gameNetworkController;
    
    // Use this for initialization
    void Start()
    {
        // A small random yaw, fixed for this target's lifetime.
        rotForce = new Vector3(0, Random.Range(-.01f, .01f), 0);
        rb = GetComponent<Rigidbody>();
        StartCoroutine(TimeDestroy());
    }



    // Update is called once per frame
    void FixedUpdate () {
        
        rb.AddTorque(rotForce);
        // VelocityChange ignores mass, so every physics step adds 5 units/s forward. The torque
        // above is also applied every step.
        rb.AddRelativeForce(movementForce, ForceMode.VelocityChange);
	}

    void OnCollisionEnter(Collision other)
    {
        //Only the server's copy holds the controller; its destroy reaches the clients
        if (gameNetworkController != null)
        {
            gameNetworkController.DestroyObject(gameObject);
        }
    }

    /// <summary>
    /// Lifetime is 120 seconds. Clients' copies have no controller and wait for the server's
    /// destroy.
    /// </summary>
    IEnumerator TimeDestroy()
    {
        yield return new WaitForSeconds(120);
        if (gameNetworkController != null)
        {
            gameNetworkController.DestroyObject(gameObject);
        }
    }


}
