/*
 * Handles collisions for one part of the player's own plane. Hits from its own bullets, and from
 * its own detached parts before they start self-colliding, are ignored. Any other hit detaches the
 * part. It weakens the plane's flight multipliers, spawns a networked copy of the part, and
 * reports the attachment state of all parts to the server. Losing the Body disables flight,
 * detaches every remaining part and marks the player dead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PlaneCollisionController : MonoBehaviour {
    public PlaneController pC;
    public ServerController sC;
    public Vector3 rot;
    public CameraController cam;
    public GameObject networkReplace;
    public int health = 100;
    public bool isAttached = true;
    public bool acceptCollisions = true;
    /// <summary>
    /// Holds every sibling part controller, this one included, keyed by object name; two parts with
    /// the same name would make Add throw.
    /// </summary>
    public Dictionary<string, PlaneCollisionController> partControllersDict = new Dictionary<string, PlaneCollisionController>();

    // Use this for initialization
    void Start()
    {
        rot = transform.localEulerAngles;
        pC = GetComponentInParent<PlaneController>();
        sC = GetComponentInParent<ServerController>();
        foreach (PlaneCollisionController controller in transform.parent.gameObject.GetComponentsInChildren<PlaneCollisionController>())
        {
            partControllersDict.Add(controller.transform.name, controller);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    void OnCollisionEnter(Collision other)
    {
        // Only the local player's copy reacts, and only once per part, because isAttached is
        // cleared on the first crash.
        if (pC.isLocalPlayer && isAttached)
        {
            bool allowCrash = true;
            if (other.gameObject.layer == 10)
            {
                NetworkPartController netController = other.gameObject.GetComponent<NetworkPartController>();
                // The plane's own debris is ignored until its selfColliding flag turns on.
                if (netController.parentNetID == pC.netId)
                {
                    if (netController.selfColliding)
                    {
                        allowCrash = true;
                    }
                    else
                    {
                        allowCrash = false;
                        Debug.Log("Hit own object");
                    }
                }
                else
                {
                    allowCrash = true;
                }
            }
            else if (other.gameObject.layer == 9)
            {
                NetworkInstanceId parentID = pC.netId;
                if (other.gameObject.GetComponent<BulletController>().senderID == parentID)
                {
                    allowCrash = false;
                }
                else
                {
                    allowCrash = true;
                }
            }
            else
            {
                allowCrash = true;
            }
            if (allowCrash)
            {
                if (transform.name != "Body")
                {
                    DestroyedNotBody();
                    // This flag is cleared after the effects run, so this part also reports as
                    // detached in the update below.
                    isAttached = false;
                    // The update needs parts named Elevator, Rudder, Body, Wing and Propellor; a
                    // missing name throws KeyNotFoundException.
                    sC.UpdatePlayerSettings(new ServerController.PlayerStatList{ playerID = sC.netId, isAlive = true, eA = partControllersDict["Elevator"].isAttached, rA = partControllersDict["Rudder"].isAttached, bA = partControllersDict["Body"].isAttached, wA = partControllersDict["Wing"].isAttached, pA = partControllersDict["Propellor"].isAttached, score = pC.score});
                }
                else
                {
                    DestroyedBody();
                    isAttached = false;
                    // Losing the body reports the player dead with no parts attached and 15 points
                    // off the score.
                    sC.UpdatePlayerSettings(new ServerController.PlayerStatList { playerID = sC.netId, isAlive = false, eA = false, rA = false, bA = false, wA = false, pA = false, score = pC.score - 15});
                }
            }
        }
    }

    void DestroyedBody()
    {
        pC.throttleMultiplier = 0.0f;
        pC.liftMultiplier = 0.0f;
        pC.pitchMult = 0.0f;
        pC.rollMult = 0.0f;
        pC.yawMult = 0.0f;
        pC.rb.isKinematic = true;
        cam.isCrashed = true;

        // Every child other than Body, Main Camera and Canvas must carry a
        // PlaneCollisionController.
        foreach (Transform part in transform.parent)
        {
            if (part.name != "Body" && part.name != "Main Camera" && part.name != "Canvas")
            {
                PlaneCollisionController tempController = part.GetComponent<PlaneCollisionController>();
                // Parts that are already detached are skipped, so none is spawned twice.
                if (tempController.isAttached)
                {
                    tempController.isAttached = false;
                    tempController.DestroyedNotBody();
                }
            }
        }
        
        pC.CmdSpawnObjects(name, transform.position, transform.rotation, true, pC.gameObject);
    }

    void DestroyedNotBody()
    {
        if (transform.name == "Elevator")
        {
            pC.pitchOffset = pC.pitchOffset + 2.0f;
            // Each elevator loss halves lift, for example from 1 to 0.5.
            pC.liftMultiplier = pC.liftMultiplier / 2.0f;
        }
        else if (transform.name == "Propellor")
        {
            pC.throttleMultiplier = 0.0f;
        }
        else if (transform.name == "Wing")
        {
            pC.wingGone = true;
            // Losing the wing cuts lift a thousandfold, for example from 1 to 0.001, and leaves a
            // random fixed roll.
            pC.liftMultiplier = pC.liftMultiplier / 1000.0f;
            pC.rollOffset = Random.Range(-100.0f, 100.0f);
            pC.rollMult = 0.0f;
        }
        else if (transform.name == "Rudder")
        {
            pC.rudderGone = true;
        }
        pC.CmdSpawnObjects(name, transform.position, transform.rotation, false, pC.gameObject);
    }
}
