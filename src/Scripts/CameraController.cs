/*
 * Drives a chase camera for one plane, which is unparented at start so it can move freely. While
 * flying, it sits at a fixed offset in the plane's own axes and records the world-space gap to the
 * plane. After a crash it keeps that last gap and looks at the wreck. In both states it is kept 5
 * units above the terrain tile under it. Tiles are found by snapping the position to a 1000-unit
 * grid and matching terrain names.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    public bool isCrashed;
    public Vector3 planeDistance;
    public GameObject plane;
    private Vector3 planePrevRot;
    private Vector3 planeDifference;
    public PlaneController planeController;
    private float minHeight;
    
	// Use this for initialization
	void Start () {
		// The offset is read from where the camera sits under the plane before it is unparented.
		planeDistance = transform.localPosition;
        planeDifference = planeDistance;
        transform.parent = null;
        planePrevRot = plane.transform.rotation.eulerAngles;
        foreach (Terrain i in Terrain.activeTerrains)
        {
            i.detailObjectDistance = 500.0f;
            i.detailObjectDensity = .075f;
        }
    }
	
	// Update is called once per frame
	void Update () {
        try
        {
            // When no tile matches, GetClosestCurrentTerrain returns null, SampleHeight throws,
            // and the floor falls back to 5.
            minHeight = GetClosestCurrentTerrain(transform.position).SampleHeight(transform.position) + 5.0f;
        }

        catch (System.NullReferenceException)
        {
            minHeight = 5.0f;
        }
        if (plane != null)
        {
            if (isCrashed)
            {
                Vector3 fixedPos = plane.transform.position - planeDifference;
                if (fixedPos.y < minHeight)
                {
                    fixedPos.y = minHeight;
                }
                transform.position = fixedPos;

                transform.LookAt(plane.transform, Vector3.up);
            }
            else
            {
                Vector3 fixedRotOffset = plane.transform.right;
                // The offset is applied along the plane's right, up and forward axes, so the
                // camera turns with the plane.
                Vector3 fixedPos = plane.transform.position + fixedRotOffset * planeDistance.x + plane.transform.up * planeDistance.y + plane.transform.forward * planeDistance.z;
                if (fixedPos.y < minHeight)
                {
                    fixedPos.y = minHeight;
                }
                transform.position = fixedPos;

                transform.LookAt(plane.transform, Vector3.up);

                // This gap is what the crashed branch reuses, which freezes the camera's last
                // position relative to the wreck.
                planeDifference = plane.transform.position - transform.position;
            }
            planePrevRot = plane.transform.rotation.eulerAngles;
        }
    }

    public void ResetClicked()
    {
        isCrashed = false;
        planeController.Respawn();
        // The offset is added in world axes here, not the plane's own axes; the next Update puts
        // it back on the plane-relative offset.
        transform.position = plane.transform.position + planeDistance;
        
    }
    
    /// <summary>
    /// x and z are each snapped down to a multiple of 1000. For x = 2500, the loop runs for i = 0,
    /// 1000 and 2000, giving 2000. For x = -300, it runs once for i = 0, giving -1000. Zero counts
    /// as positive and stays 0. The name is built from Vector3's string form, and the tile at the
    /// origin is named plain "Terrain".
    /// </summary>
    public Terrain GetClosestCurrentTerrain(Vector3 playerPos)
    {
        Terrain[] activeTerrains = Terrain.activeTerrains;
        //if only one active terrain, use it
        if (activeTerrains.Length == 1)
            return Terrain.activeTerrain;

        float coordinatesX = 0.0f;
        float coordinatesZ = 0.0f;

        if (Mathf.Sign(playerPos.x) == 1.0f)
        {
            for (int i = 0; i < playerPos.x; i = i + 1000)
            {
                coordinatesX = i;
            }
        }
        else if (Mathf.Sign(playerPos.x) == -1.0f)
        {
            for (int i = 0; i >= playerPos.x ; i = i - 1000)
            {
                coordinatesX = i - 1000.0f;
            }
        }
        if (Mathf.Sign(playerPos.z) == 1.0f)
        {
            for (int i = 0; i < playerPos.z; i = i + 1000)
            {
                coordinatesZ = i;
            }
        }
        else if (Mathf.Sign(playerPos.z) == -1.0f)
        {
            for (int i = 0; i >= playerPos.z; i = i - 1000)
            {
                coordinatesZ = i - 1000.0f;
            }
        }

        Vector3 coordinates = new Vector3(coordinatesX, 0, coordinatesZ);
        string terrainName = string.Format( "Terrain_{0}", coordinates);
        if (terrainName == "Terrain_(0.0, 0.0, 0.0)")
        {
            terrainName = "Terrain";
        }
        foreach (Terrain terrain in activeTerrains)
        {
            if (terrain.transform.name == terrainName)
            {
                return terrain;
            }
        }

        // Null is returned when no active terrain has the computed name.
        return null;
    }
}
