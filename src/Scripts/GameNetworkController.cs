/*
 * Runs the shared game state. On the server it spawns a target every 30 seconds for as long as the
 * object exists. It also routes destroy requests: the server destroys directly, while a client
 * sends a Command.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GameNetworkController : NetworkBehaviour {
    public GameObject targetObject;
    // Use this for initialization
    void Start() {
        if (isServer)
        {
            StartCoroutine(SpawnObjects());
        }

    }

    // Update is called once per frame
    void Update() {

    }

    public void DestroyObjectFunc(GameObject obj)
    {
        if (isServer)
        {
            DestroyObject(obj);
        }
        else
        {
            CmdDestroyObject(obj);
        }
    }

    public void DestroyObject(GameObject obj)
    {
        NetworkServer.Destroy(obj);
    }

    [Command]
    void CmdDestroyObject(GameObject obj)
    {
        DestroyObject(obj);
    }

    IEnumerator SpawnObjects()
    {
        while (true)
        {
            // The int overloads of Random.Range give whole-number x and z from -1000 to 1999, at a
            // height of 600.
            Vector3 pos = new Vector3(Random.Range(-1000, 2000), 600.0f, Random.Range(-1000, 2000));
            GameObject target = Instantiate(targetObject);
            target.transform.position = pos;
            target.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
            NetworkServer.Spawn(target);
            // This reference is set only on the server's copy after spawning and is not synced to
            // clients.
            target.GetComponent<NetworkTargetController>().gameNetworkController = this;
            yield return new WaitForSeconds(30);
        }
    }
}
