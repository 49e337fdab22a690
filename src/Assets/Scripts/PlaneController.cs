using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlaneController : NetworkBehaviour
{
    #region public var
    public Rigidbody rb;
    public float pitchOffset;
    public float rollOffset;
    public bool rudderGone;
    private float yawOffset;
    public bool wingGone;
    public Vector3 bulletForce = new Vector3(0f, 0f, 0f);

    public Text speedText;
    public Text throttleText;
    public Text altitudeText;
    public Transform propellorTR;
    public CameraController cameraController;
    public ServerController sC;

    //Elevator Mesh Controller
    public Mesh elUp;
    public Mesh elDown;
    public Mesh elNeutral;
    public MeshFilter eL;

    //Wing Mesh Controller
    public Mesh wLeft;
    public Mesh wRight;
    public Mesh wNeutral;
    public MeshFilter wing;

    //Rudder Mesh Controller
    public Mesh rLeft;
    public Mesh rRight;
    public Mesh rNeutral;
    public MeshFilter rudder;

    //Body Mesh Controller
    public MeshFilter body;

    #region Factor Multipliers
    public int throttle = 50;
    public float throttleMultiplier = 0.075f;
    public float rollMult = 3f;
    public float pitchMult = 2f;
    public float yawMult = 50f;
    public float liftMultiplier = 0.1f;
    public float xDrag = 0.001f;
    public float yDrag = 1f;
    public float zDrag = 1f;
    public float stallSpeed = 5f;
    public float losses = 0.1f;
    public bool isAlive = true;
    #endregion

    //Prefabs to spawn
    public Dictionary<string, GameObject> spawnablePrefabs;
    public GameObject netWing;
    public GameObject netBody;
    public GameObject netRudder;
    public GameObject netProp;
    public GameObject netEl;
    public GameObject netBullet;

    //Targeting Vars
    private Dictionary<GameObject, GameObject> playerMarkers;
    private Dictionary<GameObject, GameObject> shooterMarkers;
    public Sprite markerImg;
    public Sprite shootMarkerImg;
    public GameObject parentPanel;
    private float canvasScale;
    private float canvasWidth;
    private float canvasHeight;


    //Universal
    public List<GameObject> planeObjects;

    //Your mouse cursor position when flying
    public RectTransform cursor;

    //Fire Rate
    public float frameFireBrake = 5f;
    private float fireBrake = 5f;

    //Firing Control
    public bool isFiring;

    [SyncVar] public int score;
    //Score text display
    public Text scoreText;
    #endregion

    #region private var

    private float pitchForce;
    private float yawForce;
    private float rollForce;
    private float[] speeds;
    private Vector3 locVel;
    private float x;

    //Some variables used in losses calculations
    private float initYaw;
    private float initPitch;
    private float initRoll;
    private float initThrottle;
    private float initLift;
    #endregion

    #region initialization, updating, and fixed updating
    private void Awake()
    {
    }

//Called when created on a client
private void Start()
    {
        #region spawnable prefab dictionary initialization
        spawnablePrefabs = new Dictionary<string, GameObject>
        {
            {"Body", netBody },
            {"Elevator", netEl },
            {"Propellor", netProp },
            {"Rudder", netRudder },
            {"Wing", netWing },
            {"Bullet",netBullet }
        };
        #endregion

        //Dictionary for the players in the game, so that you know if one is added or removed on the client that a particular player goes into the dictionary and that their mark appears
        playerMarkers = new Dictionary<GameObject, GameObject>();

        //Same thing but for missles ( shootingMarkers )
        shooterMarkers = new Dictionary<GameObject, GameObject>();

        #region plane object initializations
        planeObjects = new List<GameObject>();
        //Adds each piece of the plane to a list to make accesing them easier later
        planeObjects.Add(body.gameObject);
        planeObjects.Add(rudder.gameObject);
        planeObjects.Add(wing.gameObject);
        planeObjects.Add(propellorTR.gameObject);
        planeObjects.Add(eL.gameObject);
        #endregion

        sC = gameObject.GetComponent<ServerController>();

        //Some localPlayer only stuff
        if (isLocalPlayer)
        {
            #region HUD Initialization

            //Gets the Canvas
            RectTransform pP = parentPanel.GetComponent<RectTransform>();
            // The canvas bounds are stored in scaled units. MarkPlayers compares projected points
            // against them and divides by canvasScale again before setting localPosition.
            canvasScale = pP.localScale.x;
            canvasHeight = pP.rect.height * canvasScale;
            canvasWidth = pP.rect.width * canvasScale;

            #endregion

            #region Losses Initialization
            // Baseline values that Respawn copies back into the live multipliers.
            initYaw = yawMult;
            initPitch = pitchMult;
            initRoll = rollMult;
            initThrottle = throttleMultiplier;
            initLift = liftMultiplier;
            #endregion

            #region Force Initialization + Starting Position

            //Gets the Rigidbody of this plane
            rb = GetComponent<Rigidbody>();

            //Starts the plane with a random point
            StartPosRot();

            #endregion

            #region initializing speed floats

            //Initializes speed floats
            locVel = transform.InverseTransformDirection(rb.velocity);
            // Update reads speeds[0] before the first FixedUpdate runs, so the array must exist
            // from Start. Non-local instances never fill it, so only local-player paths may read
            // it.
            speeds = new float[]
            {
                locVel.x,
                locVel.y,
                locVel.z
            };
            // x is a copy of the forward speed taken in Update. FixedUpdate passes it to
            // SpeedMultiplier, so torque scaling can lag by one rendered frame.
            x = speeds[0];
            throttleText.text = throttle.ToString();

            #endregion
            //Sets some of the server variables and sets our player stats
            sC.UpdatePlayerSettings(new ServerController.PlayerStatList()
            {
                playerID = sC.netId,
                isAlive = true,
                eA = true,
                rA = true,
                bA = true,
                wA = true,
                pA = true
            });
        }
        //Set the enemy's camera and audio to off, and we set the tag for collisions
        else
        {
            // Turning these off leaves only the local player's camera rendering and a single
            // AudioListener in the scene.
            cameraController.gameObject.GetComponent<Camera>().enabled = false;
            cameraController.gameObject.GetComponent<AudioListener>().enabled = false;
            // MarkPlayers finds other planes by this tag, so it must be set on every non-local
            // copy.
            gameObject.tag = "NonLocalPlayer";
        }
    }

    //Called every frame
    private void Update()
    {
        //Some stuff just for when you are controlling the plane
        if (isLocalPlayer)
        {
            //Grabs our current speed in the local x frame
            x = speeds[0];

            //If your plane hasn't crashed
            if (!cameraController.isCrashed)
            {
                #region propeller rotation
                //Spins the propellor while I set it as a child to the corresponding player
                if (propellorTR.parent = gameObject.transform)
                {
                    // The spin is in degrees per frame: 20 at throttle 0 and 133 at throttle 100.
                    propellorTR.Rotate(Vector3.forward * ((throttle * 1.13f) + 20f), Space.Self);
                }
                #endregion

                #region Input from the player

                // Forces are cleared every frame so a released key stops contributing torque.
                // FixedUpdate reads whatever the last Update left here.
                pitchForce = 0f;
                rollForce = 0f;
                yawForce = 0f;

                #region throttle

                // Starting from the default of 50, steps of 10 keep throttle on multiples of 10
                // within 0 to 100.
                if (Input.GetKeyDown(KeyCode.UpArrow) && throttle < 100)
                {
                    throttle += 10;
                    throttleText.text = throttle.ToString();
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow) && throttle > 0)
                {
                    throttle -= 10;
                    throttleText.text = throttle.ToString();
                }

                #endregion

                #region pitch

                if (Input.GetKey(KeyCode.W))
                {
                    //Change the pitch Force
                    pitchForce = -1f;

                    //Change the elevator mesh
                    eL.mesh = elDown;
                }
                else if (Input.GetKey(KeyCode.S))
                {
                    pitchForce = 1f;
                    eL.mesh = elUp;
                }
                else
                {
                    eL.mesh = elNeutral;
                }
                #endregion

                #region roll

                if (Input.GetKey(KeyCode.A))
                {
                    rollForce = 1f;
                    wing.mesh = wLeft;
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    rollForce = -1f;
                    wing.mesh = wRight;
                }
                else
                {
                    wing.mesh = wNeutral;
                }

                #endregion

                #region yaw

                if (Input.GetKey(KeyCode.Q))
                {
                    yawForce = -1f;
                    //Adds a little bit of roll to make the turn more realistic
                    rollForce = rollForce - .1f;
                    rudder.mesh = rLeft;
                }
                else if (Input.GetKey(KeyCode.E))
                {
                    yawForce = 1f;
                    //Adds a little bit of roll to make the turn more realistic
                    rollForce = rollForce + .1f;
                    rudder.mesh = rRight;
                }
                else
                {
                    rudder.mesh = rNeutral;
                }
                #endregion

                #region firing

                //If either right click or space is pressed, we start firing, releasing stops it
                if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space))
                {
                    SetFiring(true);
                }
                else if (Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.Space))
                {
                    SetFiring(false);
                }
                //If we are attempting to fire, and our firing is not blocked by the brake
                if (isFiring && fireBrake >= frameFireBrake)
                {
                    // Only the owning client reaches this line, and the command runs on the server
                    // copy of this plane.
                    CmdSpawnBullets(gameObject, speeds[0], rb.angularVelocity, Time.time, netId);
                    fireBrake = 0f;
                }
                #endregion

                #endregion
            }
            #region UI update

            speedText.text = Mathf.RoundToInt(speeds[0]).ToString();
            scoreText.text = score.ToString();
            float yVal = transform.position.y;
            altitudeText.text = Mathf.RoundToInt(yVal).ToString();

            //Alitutde Warnings
            if (yVal >= 550f)
            {
                // The altitude text turns yellow at 500 and red at 550, a region where
                // ElevationLosses has already cut thrust to around 0.8 or less.
                altitudeText.color = Color.red;
            }
            else if (yVal >= 500f)
            {
                altitudeText.color = Color.yellow;
            }
            else
            {
                altitudeText.color = Color.white;
            }

            //Drag Warnings
            if (x <= 15f)
            {
                // These thresholds test x, the forward speed, rather than the full velocity
                // magnitude.
                speedText.color = Color.red;
            }
            else if (x <= 20f)
            {
                speedText.color = Color.yellow;
            }
            //High Speed Warnings
            else if (x >= 80f)
            {
                speedText.color = Color.yellow;
            }
            //No Warnings
            else
            {
                speedText.color = Color.white;
            }

            #endregion
        }
    }
    private void FixedUpdate()
    {
        #region fire break update
        // FixedUpdate counts the brake up by one per physics step and Update resets it to 0 on
        // each volley. With frameFireBrake = 5 and a 0.02 s fixed step, that is at most one
        // four-bullet volley per 0.1 s.
        if (fireBrake < frameFireBrake)
        {
            fireBrake = fireBrake + 1;
        }
        #endregion


        //First if statement is to make sure that only the players can influence their own planes physics
        //The following stuff is here because it doesn't influece checking for rigidbody velocity or magnitude

        //If we are the player
        if (isLocalPlayer)
        {
            #region initial object movement update
            //Calculates the object space velocity
            locVel = transform.InverseTransformDirection(rb.velocity);
            //Update our speeds in the x y and z directions
            speeds = new float[]
            {
                locVel.x,
                locVel.y,
                locVel.z
            };
            #endregion

            //Player can only apply forces if they havn't crashed
            if (!cameraController.isCrashed)
            {
                #region marking
                //Sreenspace drawing for players, gets called each frame
                MarkPlayers();
                #endregion


                #region Force Calcs
                //Adds the power generated by our throttle to our lift and drag calculations
                //The losses calculated are the elevation losses
                float[] forces = new float[]
                {
                    throttle * throttleMultiplier * ElevationLosses(transform.position.y,8f),
                    0f,
                    0f
                };


                //Takes our drags and puts them all in one array
                float[] drags = new float[] { xDrag, yDrag, zDrag };
                //The below calculates the drags, calculations more or less describe themselves
                for (int i = 0; i <= 2; i++)
                {
                    // Quadratic drag on each local axis. For example, speeds[1] = 10 with yDrag =
                    // 1 gives 100 against the vertical motion.
                    float tempDrag = speeds[i] * speeds[i] * drags[i];

                    // For the side and vertical axes, drag opposes the motion and losses times
                    // that drag is added to the forward force.
                    if (i != 0)
                    {
                        //Drag
                        forces[i] += -tempDrag * Mathf.Sign(speeds[i]);
                        //Losses in thrust
                        forces[0] += tempDrag * losses;
                    }
                    else
                    {
                        // Lift is positive only once speeds[0] squared times xDrag exceeds
                        // stallSpeed. Using Sign keeps the term negative when the plane moves
                        // backwards.
                        forces[0] += -tempDrag * Mathf.Sign(speeds[0]);
                        //Lift
                        forces[1] += ((Mathf.Sign(speeds[0]) * tempDrag) - stallSpeed) * liftMultiplier * ElevationLosses(transform.position.y,8f);
                    }
                }
                //Add all of the forces calculated into a single vector3
                Vector3 finalVelocity = new Vector3(forces[0], forces[1], forces[2]);

                //If the Rudder is destroyed
                if (rudderGone)
                {
                    //Add some small amount of wobble to the plane, essentially making it harder to control
                    yawOffset = yawOffset + UnityEngine.Random.Range(-2f, 2f);
                }

                //If the wing is gone
                if (wingGone)
                {
                    //Create a bit of rotation to your plane due to gravity acting on the plane's center of mass
                    //Will rotate over and over and add gravity to the point of the original wing
                    rb.AddForceAtPosition(new Vector3(0f, -0.1f, 0f), transform.position + (transform.TransformDirection(10f, 0f, 0f)));
                }

                //If you go below stall speed
                if (speeds[0] < stallSpeed)
                {
                    //Centered about the 10 ft mark again, makes a roll instead of a pitch
                    //If this is present it forces you to act like a plane when stalling, instead of a flat piece of cardboard
                    rb.AddForceAtPosition(new Vector3(0f, -0.01f, 0f), transform.position + (transform.TransformDirection(10f, 0f, 0f)));
                }

                #region Rotational Forces
                //Calculates all the torques on the local x y z variables, then uses addRelativeTorque to add those torques to the local x y z coordinate, since those are made relative during the calculations
                Vector3 rotVec = new Vector3(rollForce * rollMult + rollOffset, yawForce * yawMult + yawOffset, pitchForce * pitchMult + pitchOffset) * Time.fixedDeltaTime * SpeedMultiplier(x);
                //Adds all the relative torques per fixed update
                rb.AddRelativeTorque(rotVec);

                #endregion

                //Force Application
                rb.AddRelativeForce(finalVelocity);

                #endregion
            }

        }
    }
    #endregion
    //Sigmoid function that creates the loss calculation
    public float ElevationLosses(float height,float num)
    {
        // Sigmoid on height that falls off around height = num * num * 10. With num = 8 the factor
        // is about 1.0 at ground level, exactly 0.5 at 640 and about 0.12 at 800, so thrust and
        // lift both fade with altitude.
        return 1 / (1 + Mathf.Exp((height / (num * 10f)) - num));
    }

    #region Respawn
    //Respawns object, used for respawning other players objects too
    //WARNING: NOT ALL OBJECTS RESPAWN PROPERLY WHEN THE PLANE RESPAWNS
    public void Respawn()
    {
        Debug.Log("new pos");
        //Some localPlayer only stuff
        if (isLocalPlayer)
        {
            #region Camera Respawn
            //Sets the cameracontroller plane to your new created body
            cameraController.plane = gameObject;
            #endregion

            #region force Reset
            //Resets forces because you are killed mid-flight
            throttleMultiplier = initThrottle;
            liftMultiplier = initLift;
            pitchMult = initPitch;
            rollMult = initRoll;
            yawMult = initYaw;
            #endregion

            #region Fire Break Reset
            //Stops firing
            SetFiring(false);
            #endregion

            #region movement Rotation Reset
            //Removes Rotational Wobble due to broken parts
            rudderGone = false;
            // The rudder wobble is a random walk that keeps adding up until it is cleared here.
            wingGone = false;
            pitchOffset = 0f;
            rollOffset = 0f;
            yawOffset = 0f;
            #endregion

            #region Physics Reset
            //Reset rigidbody, probably not necessary, again, wierd bugs
            rb.mass = 1.5f;
            // These are restored because part breakage and crashes may have changed the rigidbody
            // on the live plane.
            rb.drag = 0f;
            rb.angularDrag = 1f;
            rb.useGravity = true;
            rb.isKinematic = false;
            #endregion
            #region start pos + rotation
            //Part of the spawning process
            StartPosRot();
            #endregion
        }
        #region Enable Collision Layers + Attachement Script
        //Resets the collision script and the collision layers for all the pieces
        foreach (var obj in planeObjects)
        {
            // Runs on every copy of the plane, not only the local one, so remote pieces are
            // re-attached too.
            obj.gameObject.layer = 8;
            var pcc = obj.GetComponent<PlaneCollisionController>();
            pcc.isAttached = true;
        }
        #endregion


        // Sends the SyncVar score along so a respawn keeps the server's stored score for this
        // player.
        sC.UpdatePlayerSettings(new ServerController.PlayerStatList()
        {
            playerID = this.sC.netId,
            isAlive = true,
            eA = true,
            rA = true,
            bA = true,
            wA = true,
            pA = true,
            score = score
        });
    }

    #region Position + Orientation
    //Returns the random Position and Orientation that the plane will spawn with at the start of the game
    private Vector3[] NewPos()
    {
        //Random position x and z between -1000 and 2000
        Vector3 newPos = new Vector3(UnityEngine.Random.Range(-1000, 2000), 0f, UnityEngine.Random.Range(-1000, 2000));
        //gets closest terrain and samples its height at the position x,z we generated above
        float height = cameraController.GetClosestCurrentTerrain(newPos).SampleHeight(newPos);
        //add that height as an offset and randomly generate a height for the spawn of the plane off the ground
        //between 20 and 100 above the ground
        newPos.y = UnityEngine.Random.Range(height + 20, height + 100);

        //Heading is calculated based on your position in space
        float yAng = Mathf.Atan(-newPos.z / newPos.x) * Mathf.Rad2Deg;
        //Accounts for expected behavior
        if (newPos.x > 0)
        {
            // The right vector of a Y rotation by yAng is (cos, 0, -sin), so this heading points
            // the nose at the world origin on XZ. For example, a spawn at (-500, y, 500) gives 45
            // degrees and a direction of (0.71, 0, -0.71); when x > 0, atan lands on the opposite
            // side, hence the added 180.
            yAng = yAng + 180f;
        }
        Vector3 newRot = new Vector3(0f, yAng, 0f);

        return new Vector3[] { newPos, newRot };
    }
    //Starting position and orientation
    private void StartPosRot()
    {
        //This is localplayer only
        if (isLocalPlayer)
        {
            //Generates a new position and orientation
            Vector3[] newPosRot = NewPos();

            //Generates a new front in front of the plane
            Vector3 newFront = Quaternion.Euler(newPosRot[1]) * Vector3.right;

            //Raycasts, if the raycast hits true then generates a new position and orientation until there is no possible collision
            bool raycastFront = Physics.Raycast(newPosRot[0], newFront, 400);
            // Draws again until nothing lies within 400 units along the new heading. There is no
            // cap on the number of attempts.
            while (raycastFront)
            {
                Debug.Log("HIT!");
                newPosRot = NewPos();
                newFront = Quaternion.Euler(newPosRot[1]) * Vector3.right;
                raycastFront = Physics.Raycast(newPosRot[0], newFront, 400);
            }

            //Sets the position and orientation to the new ones
            transform.position = newPosRot[0];
            // Local +x is the nose throughout this class: thrust is forces[0], forward speed is
            // speeds[0], and the launch velocity is along transform.right.
            transform.eulerAngles = newPosRot[1];

            //Sets the starting velocity
            rb.velocity = transform.right * 30f;
            // Clearing the spin keeps angular velocity left over from before a respawn from
            // carrying into the new spawn.
            rb.angularVelocity = Vector3.zero;
        }
    }
    #endregion

    #endregion

    #region fire controll

    //Command to spawn your objects across the network
    [Command]
    public void CmdSpawnObjects(string oSpawn, Vector3 pos, Quaternion rot, bool isBody, GameObject planePlayer)
    {
        //Instantiates our object at the position and orientation on the server
        GameObject oT = Instantiate(spawnablePrefabs[oSpawn], pos, rot);

        //Set that object's plane controller to the calling plane controller
        NetworkPartController npc = oT.GetComponent<NetworkPartController>();
        npc.parentNetID = netId;
        npc.planeController = this;

        //Network spawns the object
        NetworkServer.SpawnWithClientAuthority(oT, planePlayer);

        //Adds the velocity of the plane that is being called on
        Rigidbody objectRB = oT.GetComponent<Rigidbody>();
        objectRB.velocity = this.rb.velocity;
        objectRB.angularVelocity = this.rb.angularVelocity;

        // Only the body piece takes over as the camera's followed object.
        if (isBody)
        {
            cameraController.plane = oT;
        }
    }

    //Spawns bullets based on all important initial state variables
    [Command]
    public void CmdSpawnBullets(GameObject plane, float speed, Vector3 rVel, float calledTime, NetworkInstanceId senderID)
    {
        //Prediction of the time elapsed since calledTime, so that any ping issues go away
        float timer = (calledTime - Time.time) / 1000;

        //Bullet positions, again calculated because of negative pings, and the straight line adjustments are calculated by positive ping potential
        Vector3[] bulletPos = new Vector3[]
        {
            new Vector3(30f + speed * timer, 0f, 4f),
            new Vector3(30f + speed * timer, 0f, -4f),
            new Vector3(30f + speed * timer, 2f, 0f),
            new Vector3(30f + speed * timer, -2f, 0f)
        };
        //Rotations to accomodate for potential wing shifts
        Vector3[] bulletRot = new Vector3[]
        {
            new Vector3(0f, -2f, 0f),
            new Vector3(0f, 2f, 0f),
            new Vector3(0f, 0f, 1f),
            new Vector3(0f, 0f, -1f)
        };

        for (int i =0; i < 4; i++)
        {
            //Instantiate the bullet
            GameObject oT = Instantiate(spawnablePrefabs["Bullet"]);

            //Sets to the BulletControllers
            BulletController BC = oT.GetComponent<BulletController>();
            PlaneController bPC = plane.GetComponent<PlaneController>();
            BC.planeController = bPC;
            BC.senderID = senderID;

            //Spawn the bullet
            NetworkServer.Spawn(oT);

            //Set the relevant varaiables
            BC.position = bulletPos[i];
            // Dividing by 5 turns these into small angular offsets of ±0.4 on Y and ±0.2 on Z for
            // the side and top/bottom guns.
            BC.rotation = bulletRot[i] / 5f;
            // Parenting to the firing plane means BC.position is read as an offset from that
            // plane, 30 units ahead of it, ±4 sideways or ±2 vertically.
            oT.transform.parent = plane.transform;
        }
    }

    //Sets fire variable
    public void SetFiring(bool firing)
    {
        isFiring = firing;
    }

    //Updates the position of the players and missles on the enemy markers screen for a bit of SituationalAwareness
    public void MarkPlayers()
    {
        //Grab all the non local players on the client
        GameObject[] nonLocPlayers = GameObject.FindGameObjectsWithTag("NonLocalPlayer");

        //This taks the point in front of the plane OUTSIDE THE CANVAS, and essentially projects it onto the canvas, if the point is inside the canvas
        Vector3 munitionTarget = cameraController.transform.InverseTransformPoint(transform.position + transform.TransformDirection(200f, 0f, 0f));

        //Adjusts the target for the canvas dimensions and the distance of the point
        munitionTarget = (munitionTarget * 5.55f / 200f);

        //holdVector is a necessary value to scale the vector into, since you can't statically access Vector3.x by itself
        Vector2 holderVector = new Vector2(munitionTarget.x, munitionTarget.y) / this.canvasScale;

        //Takes the vector and places the cursor on your screen there
        this.cursor.localPosition = holderVector;

        #region check if player is on list
        //Adding some theoretical buffer into the final function to allow the code to know which markers it needs to remove
        List<GameObject> markedForRemovalPlayers = new List<GameObject>();

        //Go over all our players in the marker dictionary, is we don't find that player, mark them for removal
        foreach(var player in playerMarkers)
        {
            if (!nonLocPlayers.Contains(player.Key))
            {
                markedForRemovalPlayers.Add(player.Key);
            }
        }

        //Call for removal of those players
        foreach (var removal in markedForRemovalPlayers)
        {
            // Removal happens in a second pass because a Dictionary cannot be modified while it is
            // being enumerated.
            Destroy(playerMarkers[removal]);
            playerMarkers.Remove(removal);
        }
        #endregion

        #region check if missle is on list
        List<GameObject> markedForRemovalMissles = new List<GameObject>();

        //Go over all active missle markers and remove those whose player is gone
        foreach (var shooter in shooterMarkers)
        {
            if (!nonLocPlayers.Contains(shooter.Key))
            {
                markedForRemovalMissles.Add(shooter.Key);
            }
        }

        foreach (var removal in markedForRemovalMissles)
        {
            Destroy(shooterMarkers[removal]);
            shooterMarkers.Remove(removal);
        }
        #endregion


        //Go over all non-local players
        foreach (var player in nonLocPlayers)
        {
            //Velocity check because I don't reliably have set velocity as a variable on all players
            Vector3 vel;
            // npc stays null for missiles and targets. The isAlive check further down then throws,
            // and that throw is caught.
            PlaneController npc = null;

            try
            {
                //If the player has a planeController (PlaneControllers are only attached to players)
                //Get their velocity
                npc = player.GetComponent<PlaneController>();
                vel = npc.rb.velocity;
                
            }
            catch
            {
                //Otherwise if the player doesn't have a plane controller, but has a target controller (Missles and Targets)
                //Get their velocity
                vel = player.GetComponent<NetworkTargetController>().rb.velocity;
            }

            //Gets the distance to the enemy, and devides by the average bullet speed plus your speed
            float speedTime = Mathf.Abs(Vector3.Magnitude(this.transform.position - player.transform.position)) / (1000 + this.speeds[0]);

            //For each player I take their position, take their position plus their velocity times speedTime seconds in the future

            //position
            Vector3 enemyTarget = cameraController.transform.InverseTransformPoint(player.transform.position);
            //future position
            Vector3 enemyFTarget = cameraController.transform.InverseTransformPoint(player.transform.position + (vel * speedTime));

            //Scales each vector3 to the canvas
            enemyTarget = (enemyTarget * 5.55f / Mathf.Abs(enemyTarget.z));
            // Dividing by |z| is a perspective projection onto the plane z = 5.55 in camera space.
            // The sign of z survives, which is what the in-front check below relies on.
            enemyFTarget = (enemyFTarget * 5.55f / Mathf.Abs(enemyFTarget.z));

            //Conditional check to see if the enemy is in front of you (or > 0) and if they are within the canvas height and width
            if (enemyTarget.z > 0 && Mathf.Abs(enemyTarget.x) <= this.canvasWidth && Mathf.Abs(enemyTarget.y) <= this.canvasHeight)
            { 
                //Asigns the enemy target vectors for the screen and the future position
                Vector2 tempETvector = new Vector2(enemyTarget.x / this.canvasScale, enemyTarget.y / this.canvasScale);
                Vector2 tempEFTvector = new Vector2(enemyFTarget.x / this.canvasScale, enemyFTarget.y / this.canvasScale);

                //If the player isn't already on the dictionary, add that marker to the dictionary
                if(!playerMarkers.ContainsKey(player))
                {
                    //Creates a new object, attaches an image to it, and makes it the imgae we made earlier, setting the parent, position, orientation, scale, and shows the marker 
                    GameObject marker = new GameObject();
                    marker.AddComponent<Image>().sprite = markerImg;
                    RectTransform markerRT = marker.GetComponent<RectTransform>();
                    markerRT.SetParent(this.parentPanel.transform);
                    markerRT.localPosition = new Vector3(tempETvector.x, tempETvector.y, 0f);
                    markerRT.localEulerAngles = Vector3.zero;
                    markerRT.localScale = new Vector3(.2f, .2f, .2f);
                    marker.SetActive(true);
                    //Adding it to the current player marker dictionary
                    this.playerMarkers.Add(player, marker);

                    //Creates a new missle marker of the proper scale and orientation and then adds it to the active shooter markers dictionary
                    GameObject shootMarker = new GameObject();
                    shootMarker.AddComponent<Image>().sprite = shootMarkerImg;
                    RectTransform shootMarkerRT = shootMarker.GetComponent<RectTransform>();
                    shootMarkerRT.SetParent(this.parentPanel.transform);
                    shootMarkerRT.localPosition = new Vector3(tempEFTvector.x, tempEFTvector.y, 0f);
                    shootMarkerRT.localEulerAngles = Vector3.zero;
                    shootMarkerRT.localScale = new Vector3(.2f, .2f, .2f);
                    shootMarker.SetActive(true);
                    // Both dictionaries are always added to together with the same key, so
                    // shooterMarkers[player] exists whenever playerMarkers has that player.
                    this.shooterMarkers.Add(player,shootMarker);
                }
                else
                {
                    //If the player is on the dictionary, just update its position
                    //local player
                    playerMarkers[player].SetActive(true);
                    //missle
                    shooterMarkers[player].SetActive(true);
                    RectTransform playerRT = playerMarkers[player].GetComponent<RectTransform>();
                    playerRT.localPosition = new Vector3(tempETvector.x, tempETvector.y, 0f);
                    playerRT.localEulerAngles = Vector3.zero;
                    //missle
                    RectTransform shootPlayRT = shooterMarkers[player].GetComponent<RectTransform>();
                    shootPlayRT.localPosition = new Vector3(tempEFTvector.x, tempEFTvector.y, 0f);
                    shootPlayRT.localEulerAngles = Vector3.zero;
                }

                // This runs after the markers are re-enabled above, so a dead plane's markers end
                // the frame hidden.
                try
                {
                    //If a players plane is dead, remove the markers
                    //This is all wrapped one a try catch statement
                    //Since missles do not have planecontrollers but do have markers
                    //don't want to create an ugly error every frame
                    if(!npc.isAlive)
                    {
                        playerMarkers[player].SetActive(false);
                        shooterMarkers[player].SetActive(false);
                    }
                }
                catch
                {
                    //I already explained if you didn't read the above comment, a planeController wasn't found
                    //Which can only happen if the player is a missle or another temporary item
                }
            }
            else if(this.playerMarkers.ContainsKey(player))
            {
                //This code treats the `else` condition of the above code's first if statement
                //Where the if statement statse that the player, either isn't in the viewing window along the Z axis,'
                //Or isn't bounded by the canvas height or width
                playerMarkers[player].SetActive(false);
                // Markers are kept and only hidden while off-canvas or behind, so they are reused
                // rather than recreated when the player comes back into view.
                shooterMarkers[player].SetActive(false);
            }
        }
    }

    #endregion




    #region destruction

    //Calls the destruction of an object on the client
    public void DestroyObjectFunc(GameObject _obj)
    {
        //If we are the server, destroy the object directly
        if (isServer)
        {
            // NetworkServer.Destroy only works on the server, so clients route the call through
            // CmdDestroyObject.
            DestroyObject(_obj);
        }
        //If we are not the server, call a command to destroy this object
        else
        {
            CmdDestroyObject(_obj);
        }
    }

    //Destroys the object across the network
    public void DestroyObject(GameObject _obj)
    {
        //Networking destroy the object
        NetworkServer.Destroy(_obj);
    }
    [Command]
    void CmdDestroyObject(GameObject obj)
    {
        //Calls destroy object to prevent networking error
        DestroyObject(obj);
    }
    #endregion

    #region Break Function
    //I wrote a sigmoid function to try and stop the plane from going too fast
    private float SpeedMultiplier(float speed)
    {
        //Makes a piecewise -1 to 1 function that does a lot of stuff hopefully based on the desired max speed
        float r = 0f;
        // For 0 < speed <= 37 the curve rises from about 0.05 to about 1.0 and is 0.5 at speed 12.
        // Above 37 it stays near 1 and falls to 0.5 at speed 120. At or below zero it turns
        // negative towards -1, so control torque reverses when flying backwards.
        if (speed <= 0)
        {
            r = -1 / (1 + Mathf.Exp(speed / 4 + 3));
        }
        else if (speed <= 37)
        {
            // The two positive pieces meet at 37 with values of about 0.998 and about 1.0, so
            // there is no visible jump at the boundary.
            r = 1 / (1 + Mathf.Exp(-speed / 4 + 3));
        }
        else if (speed > 37)
        {
            r = 1 / (1 + Mathf.Exp(speed / 2 - 60));
        }

        return r;
    }

    #endregion


    #region Score
    public void AddScore(int num)
    {
        //If we are the server, directly change the score, and if we are a client, call the command
        if (isServer)
        {
            // The same split as DestroyObjectFunc: the server applies the change directly, and a
            // client sends it as a command.
            ChangeScore(num);
        }
        else
        {
            CmdAddScore(num);
        }

    }

    //COmmand to change the score on the server
    [Command]
    void CmdAddScore(int num)
    {
        ChangeScore(num);
    }

    //Changes the score of a plane by adjusting the plane for the player with the score
    void ChangeScore(int num)
    {
        //Creates a copy of the server list with the PlayerStatList that matches your stat list
        int indexOfStat = sC._syncPlayerStats.IndexOf(sC._syncPlayerStats.ToList().Find(x => x.playerID == netId));
        // sC sits on this same GameObject, so the playerID written from sC.netId in Start matches
        // the netId searched for here.
        ServerController.PlayerStatList tempPSL = sC._syncPlayerStats[indexOfStat];

        //Changes the score of the temporary list, and then updates the main server list with the new one
        tempPSL.score = tempPSL.score + num;
        // The updated entry is handed back through UpdatePlayerSettings rather than being edited
        // in place in the list.
        sC.UpdatePlayerSettings(tempPSL);
    }
    #endregion

}
