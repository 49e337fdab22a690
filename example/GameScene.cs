using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// The scene and prefabs that Unity would load, built in code with the fields its inspector would fill,
// hosted as a network game with the local player's plane and one remote player's plane
public class GameScene
{
    public NetworkManager networkManager;
    public NetworkRoomController lobby;
    public InputField portField;
    public WaitingRoomController waitingRoom;
    public WaitingRotater spinner;
    public GameNetworkController game;
    public PlaneController local;
    public PlaneController remote;

    GameObject bulletPrefab;
    GameObject[] partPrefabs;

    public GameScene()
    {
        Host.Reset();

        //Terrain tiles named as CameraController.GetClosestCurrentTerrain expects, from -2000 so that -1000 itself has one
        for (int x = -2000; x < 2000; x += 1000)
        {
            for (int z = -2000; z < 2000; z += 1000)
            {
                Vector3 corner = new Vector3(x, 0f, z);
                GameObject tile = new GameObject(x == 0 && z == 0 ? "Terrain" : "Terrain_" + corner);
                tile.transform.position = corner;
                tile.AddComponent<Terrain>();
            }
        }

        //Lobby, with its port field
        GameObject lobbyObject = new GameObject("Lobby");
        networkManager = lobbyObject.AddComponent<NetworkManager>();
        lobby = lobbyObject.AddComponent<NetworkRoomController>();
        portField = Child(lobbyObject, "Port").AddComponent<InputField>();
        lobby.portEntry = portField;

        //Waiting room, with its spinner
        GameObject waitingObject = new GameObject("Waiting Room");
        waitingRoom = waitingObject.AddComponent<WaitingRoomController>();
        spinner = Child(waitingObject, "Spinner").AddComponent<WaitingRotater>();

        //The game, which spawns targets
        GameObject target = Prefab("Target", 11);
        target.tag = "NonLocalPlayer";
        target.GetComponent<Rigidbody>().useGravity = false;
        target.GetComponent<Rigidbody>().drag = 10f;
        target.AddComponent<NetworkTargetController>();
        game = new GameObject("Game").AddComponent<GameNetworkController>();
        game.targetObject = target;

        //What a plane fires and loses
        bulletPrefab = Prefab("Bullet", 9);
        bulletPrefab.AddComponent<BulletController>().bouncesAllowed = 1;
        partPrefabs = new GameObject[5];
        string[] parts = { "Body", "Elevator", "Propellor", "Rudder", "Wing" };
        for (int i = 0; i < parts.Length; i++)
        {
            partPrefabs[i] = Prefab(parts[i], 10);
            partPrefabs[i].AddComponent<NetworkPartController>().waitForCollisions = 1f;
        }

        //The players
        local = Plane();
        remote = Plane();
        Host.SpawnPlayer(local.gameObject, true);
        Host.SpawnPlayer(remote.gameObject, false);
        //The remote plane is moved by its own client, which is not run here
        remote.rb.isKinematic = true;
        Host.Frame();

        //What the remote client's PlaneController.Start sends the host: its player is alive, with every part
        remote.sC.UpdatePlayerSettings(new ServerController.PlayerStatList { playerID = remote.netId, isAlive = true, eA = true, bA = true, pA = true, wA = true, rA = true });
        //It flies 300 ahead of the local plane
        remote.transform.position = local.transform.position + local.transform.right * 300f;
        remote.transform.rotation = local.transform.rotation;
    }

    PlaneController Plane()
    {
        GameObject plane = new GameObject("Plane");
        Rigidbody rb = plane.AddComponent<Rigidbody>();
        rb.mass = 1.5f;
        rb.angularDrag = 1f;
        //ServerController first: PlaneController.Start replaces the entry that ServerController.Start adds
        plane.AddComponent<ServerController>();
        PlaneController pc = plane.AddComponent<PlaneController>();
        pc.rb = rb;
        pc.bulletForce = new Vector3(1000f, 0f, 0f);

        //The camera, behind and above
        GameObject cam = Child(plane, "Main Camera");
        cam.transform.localPosition = new Vector3(-30f, 8f, 0f);
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        pc.cameraController = cam.AddComponent<CameraController>();
        pc.cameraController.plane = plane;
        pc.cameraController.planeController = pc;

        //The parts, in the order DestroyedBody walks them
        pc.body = Part(pc, "Body");
        pc.eL = Part(pc, "Elevator");
        pc.propellorTR = Part(pc, "Propellor").transform;
        pc.rudder = Part(pc, "Rudder");
        pc.wing = Part(pc, "Wing");

        //Blank meshes for the control surfaces
        pc.elUp = Blank<Mesh>("elUp");
        pc.elDown = Blank<Mesh>("elDown");
        pc.elNeutral = Blank<Mesh>("elNeutral");
        pc.wLeft = Blank<Mesh>("wLeft");
        pc.wRight = Blank<Mesh>("wRight");
        pc.wNeutral = Blank<Mesh>("wNeutral");
        pc.rLeft = Blank<Mesh>("rLeft");
        pc.rRight = Blank<Mesh>("rRight");
        pc.rNeutral = Blank<Mesh>("rNeutral");

        //The HUD
        GameObject canvas = Child(plane, "Canvas");
        pc.parentPanel = Child(canvas, "Panel");
        pc.parentPanel.AddComponent<Image>();
        RectTransform panel = pc.parentPanel.GetComponent<RectTransform>();
        panel.rect = new Rect(0f, 0f, 800f, 600f);
        panel.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        pc.cursor = Child(pc.parentPanel, "Cursor").AddComponent<Image>().GetComponent<RectTransform>();
        pc.speedText = Child(canvas, "Speed").AddComponent<Text>();
        pc.throttleText = Child(canvas, "Throttle").AddComponent<Text>();
        pc.altitudeText = Child(canvas, "Altitude").AddComponent<Text>();
        pc.scoreText = Child(canvas, "Score").AddComponent<Text>();
        pc.markerImg = Blank<Sprite>("marker");
        pc.shootMarkerImg = Blank<Sprite>("shootMarker");

        pc.netBullet = bulletPrefab;
        pc.netBody = partPrefabs[0];
        pc.netEl = partPrefabs[1];
        pc.netProp = partPrefabs[2];
        pc.netRudder = partPrefabs[3];
        pc.netWing = partPrefabs[4];
        return pc;
    }

    MeshFilter Part(PlaneController pc, string name)
    {
        GameObject part = Child(pc.gameObject, name);
        part.layer = 8;
        part.AddComponent<PlaneCollisionController>().cam = pc.cameraController;
        return part.AddComponent<MeshFilter>();
    }

    static GameObject Prefab(string name, int layer)
    {
        GameObject prefab = new GameObject(name);
        prefab.layer = layer;
        prefab.AddComponent<Rigidbody>();
        Host.Prefab(prefab);
        return prefab;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static T Blank<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }
}
