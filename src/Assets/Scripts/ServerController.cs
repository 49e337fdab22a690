/*
 * Keeps a synchronized list of per-plane stats (alive flag, five part-attached flags and score)
 * and applies each added or set entry to the plane with the matching netId. On the server, Start
 * seeds the list from the NonLocalPlayer-tagged planes plus this object, and Update adds any
 * tagged plane whose netId is not yet listed. UpdatePlayerSettings sends a changed entry to the
 * server as a command, and the server replaces the entry by removing it and adding it again. The
 * list callback then copies score, isAlive and part visibility onto the plane, and objects on
 * layer 11 are skipped throughout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ServerController : NetworkBehaviour
{

    public NetworkInstanceId thisNetID;

    public PlaneController planeController;
    // Use this for initialization
    void Start()
    {
        // From here on, each change to the list runs OnListChanged with the operation and the
        // affected index.
        _syncPlayerStats.Callback = OnListChanged;
        planeController = gameObject.GetComponent<PlaneController>();
        thisNetID = planeController.netId;

        // Search for all game objects with the NonLocalPlayer tag and add to the server sync list
        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("NonLocalPlayer"));
        // This object is appended so that its own plane is listed alongside the tagged ones.
        players.Add(gameObject);

        for (int i = 0; i < players.Count; i++)
        {
            GameObject player = players[i];
            // Only the server adds entries, so on clients this loop has no effect.
            if (isServer == true)
            {

                if (player.layer != 11)
                {
                    PlaneController planeController = player.GetComponent<PlaneController>();
                    // New entries start with isAlive false, and each attached flag is read from
                    // that part's PlaneCollisionController.
                    AddPlayer(_syncPlayerStats, planeController.netId, false, planeController.eL.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.body.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.propellorTR.gameObject.GetComponent<PlaneCollisionController>().isAttached,
                    planeController.wing.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.rudder.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.score);
                }

            }
        }



    }

    // Update is called once per frame
    void Update()
    {
        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("NonLocalPlayer"));
        for (int i = 0; i < players.Count; i++)
        {
            GameObject player = players[i];
            PlaneController planeController = player.GetComponent<PlaneController>();
            if (player.layer != 11)
            {
                // This netId check keeps each plane to one entry, and because it runs every frame,
                // planes that appear after Start are still picked up.
                if (!_syncPlayerStats.ToList().Any(x => x.playerID == planeController.netId))
                {

                    if (isServer == true)

                    {
                        AddPlayer(_syncPlayerStats, planeController.netId, false, planeController.eL.gameObject.GetComponent<PlaneCollisionController>().isAttached,
                        planeController.body.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.propellorTR.gameObject.GetComponent<PlaneCollisionController>().isAttached,
                        planeController.wing.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.rudder.gameObject.GetComponent<PlaneCollisionController>().isAttached, planeController.score);

                    }

                }
            }
        }
    }

    [Command]
    private void CmdAddPlayer(SyncListPlayerStatList sL, NetworkInstanceId idIn, bool aliveIn, bool eAIN, bool bAIN, bool pAIN, bool wAIN, bool rAIN, int scoreIn)
    {
        AddPlayer(sL, idIn, aliveIn, eAIN, bAIN, pAIN, wAIN, rAIN, scoreIn);
    }

    void AddPlayer(SyncListPlayerStatList sL, NetworkInstanceId idIn, bool aliveIn, bool eAIN, bool bAIN, bool pAIN, bool wAIN, bool rAIN, int scoreIn)
    {
        PlayerStatList item = new PlayerStatList
        {
            playerID = idIn,
            isAlive = aliveIn,
            eA = eAIN,
            bA = bAIN,
            pA = pAIN,
            wA = wAIN,
            rA = rAIN,
            score = scoreIn,
        };

        sL.Add(item);
    }

   

    [Command]
    private void CmdUpdatePlayerSettings(PlayerStatList pSL)
    {
        try
        {
            // Any failure while finding or removing the old entry is swallowed, so the new entry
            // is appended either way.
            int i = _syncPlayerStats.IndexOf(_syncPlayerStats.ToList().Find(x => x.playerID == pSL.playerID));
            _syncPlayerStats.RemoveAt(i);
        } catch
        {

        }
       

        // Appending moves the replaced entry to the end: updating A in [A, B, C] gives [B, C, A'],
        // and later indexes shift down by one.
        _syncPlayerStats.Add(pSL);

    }

    public void UpdatePlayerSettings(PlayerStatList _pSL)
    {
        CmdUpdatePlayerSettings(_pSL);
    }

    // Hands an added or set entry on to its player's plane: score, alive, and which parts are shown
    void OnListChanged(SyncListPlayerStatList.Operation op, int index)
    {
        // After RemoveAt, the index points at the next entry or past the end, not at the removed
        // one, so it is not read.
        if (op == SyncListPlayerStatList.Operation.OP_REMOVEAT)
        {
            return;
        }
        PlayerStatList stats = _syncPlayerStats[index];

        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("NonLocalPlayer"));
        players.Add(gameObject);

        foreach (GameObject player in players)
        {
            PlaneController planeController = player.GetComponent<PlaneController>();
            if (player.layer != 11 && planeController.netId == stats.playerID)
            {
                planeController.score = stats.score;
                planeController.isAlive = stats.isAlive;
                planeController.eL.gameObject.SetActive(stats.eA);
                planeController.body.gameObject.SetActive(stats.bA);
                planeController.propellorTR.gameObject.SetActive(stats.pA);
                planeController.wing.gameObject.SetActive(stats.wA);
                planeController.rudder.gameObject.SetActive(stats.rA);
            }
        }
    }

/// <summary>
/// The flags eA, bA, pA, wA and rA pair with eL, body, propellorTR, wing and rudder, in the order
/// that AddPlayer and OnListChanged use.
/// </summary>
public struct PlayerStatList
    {
         public NetworkInstanceId playerID;
         public bool isAlive;
         public bool eA;
         public bool bA;
         public bool pA;
         public bool wA;
         public bool rA;
         public int score;
    }



    /// <summary>
    /// UNET needs a concrete subclass of SyncListStruct so that the list of structs can be
    /// serialized.
    /// </summary>
    public class SyncListPlayerStatList : SyncListStruct<PlayerStatList> { }
   public SyncListPlayerStatList _syncPlayerStats = new SyncListPlayerStatList();

}
