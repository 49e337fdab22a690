/*
 * Fires and tracks a networked projectile; only the copy with authority runs any of its logic. On
 * start it takes its pose in its parent plane's local space, copies the plane's velocity,
 * detaches, and gets a velocity kick along the plane's bulletForce. Its collisions score for the
 * firing plane, and its bounce count sets when it is destroyed. A 10-second timer destroys it
 * either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class BulletController : NetworkBehaviour {
    
    public int bouncesAllowed;
    public PlaneController planeController;
    private Rigidbody rigidbody;
    public Vector3 position;
    public Vector3 rotation;
    [SyncVar]
    public NetworkInstanceId senderID;

    public GameNetworkController gameNetworkController;
    


    // Use this for initialization
    void Start() {
        rigidbody = gameObject.GetComponent<Rigidbody>();
        
        if (hasAuthority)
        {
            // The parent must still be the firing plane here, so position and rotation are applied
            // in plane-local space before the detach below.
            planeController = transform.parent.gameObject.GetComponent<PlaneController>();
            transform.localPosition = position;
            transform.localEulerAngles = rotation;


            senderID = planeController.netId;
            // Velocity is inherited first, so the VelocityChange impulse adds on top of the
            // plane's own motion instead of replacing it.
            rigidbody.velocity = planeController.rb.velocity;
            transform.parent = null;
            rigidbody.AddForce(transform.TransformDirection(planeController.bulletForce), ForceMode.VelocityChange);
            StartCoroutine(TimeKill());
        }
    }

    // Update is called once per frame
    void Update() {

    }
     
    
    void OnCollisionEnter(Collision other) {
        if (hasAuthority)
        {
            if (other.gameObject.tag == "NonLocalPlayer")
            {
                planeController.AddScore(10);
            }
            else if (other.gameObject.layer == 8)
            {
                Debug.Log("Hitting plane component");
                // A hit on a part of the plane that fired the bullet scores nothing.
                if (other.gameObject.GetComponent<PlaneCollisionController>().pC.netId != senderID)
                {
                    planeController.AddScore(35);
                    
                }
            }



            // Each collision uses one bounce; with bouncesAllowed at 2, the third collision
            // destroys the bullet.
            if (bouncesAllowed > 0)
            {
                bouncesAllowed -= 1;
            }
            else
            {
                planeController.DestroyObjectFunc(gameObject);
            }
        }
    }
    
    
    IEnumerator TimeKill()
    {
        yield return new WaitForSeconds(10);
        planeController.DestroyObjectFunc(gameObject);
    }

}
