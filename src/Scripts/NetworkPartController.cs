/*
 * Times a detached plane part. After waitForCollisions seconds it sets selfColliding, which lets
 * the part crash into its own plane. About 100 seconds after that, it destroys itself across the
 * network, sending a Command when it is not running on the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class NetworkPartController : NetworkBehaviour {
    public NetworkInstanceId parentNetID;

    public float waitForCollisions;
    public bool selfColliding = false;
    public PlaneController planeController;
    public GameNetworkController game;
    

    // Use this for initialization
    void Start () {
        StartCoroutine(CollisionWait());
        
	}
	
	// Update is called once per frame
	void Update () {
        
    }

    void DestroyObjectGlobal(GameObject obj)
    {
        if (isServer)
        {
            DestroyObjectLocal(obj);
        }
        else
        {
            CmdDestroyObject(obj);
        }
    }

    void DestroyObjectLocal(GameObject obj)
    {
        NetworkServer.Destroy(obj);
    }

    [Command]
    void CmdDestroyObject(GameObject obj)
    {
        DestroyObjectLocal(obj);
    }

    IEnumerator CollisionWait()
    {
        yield return new WaitForSeconds(waitForCollisions);
        // Until this point, PlaneCollisionController ignores hits from this part on the plane
        // whose netId matches parentNetID.
        selfColliding = true;
        yield return new WaitForSeconds(100.0f);
        DestroyObjectGlobal(gameObject);
    }

}
