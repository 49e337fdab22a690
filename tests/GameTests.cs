/*
 * Drives the GameScene example through Host and asserts what the game's scripts make of it: keys
 * are held for whole frames, contacts are reported by hand, and time is counted in frames of 0.02
 * seconds. Each test builds a fresh GameScene, whose constructor resets Host and runs one frame,
 * so no test sees another's objects. The Play helpers wrap the common host moves: running frames,
 * pressing a key, finding a target or the ground tile, and listing the HUD's markers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The host's scene is one per process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, through the scene that the example plays
public class GameTests
{
    [Fact]
    public void Flying_steps_the_throttle_swaps_meshes_and_moves_the_plane()
    {
        PlaneController pc = new GameScene().local;
        // Press takes two frames, so the throttle is read after the key has gone down and come up
        // again.
        Play.Press(KeyCode.UpArrow);
        Assert.Equal(60, pc.throttle);
        Assert.Equal("60", pc.throttleText.text);

        Host.Hold(KeyCode.W);
        Host.Hold(KeyCode.A);
        Host.Hold(KeyCode.Q);
        // Gravity alone changes the velocity by -9.81 × 0.02 = -0.1962 in y per frame, and the
        // plane's drag is left at zero, so a difference above 0.01 shows that the held controls or
        // the throttle pushed the plane.
        Vector3 fallingOnly = pc.rb.velocity + new Vector3(0f, -9.81f * Time.fixedDeltaTime, 0f);
        Host.Frame();
        Assert.Same(pc.elDown, pc.eL.mesh);
        Assert.Same(pc.wLeft, pc.wing.mesh);
        Assert.Same(pc.rLeft, pc.rudder.mesh);
        Assert.True(Vector3.Magnitude(pc.rb.velocity - fallingOnly) > 0.01f);
        // The altitude shows the rounded height, so 47.6 shows as 48.
        Assert.Equal(Mathf.RoundToInt(pc.transform.position.y).ToString(), pc.altitudeText.text);
    }

    [Fact]
    public void The_plane_starts_above_the_terrain_heading_in_and_respawn_restores_it()
    {
        PlaneController pc = new GameScene().local;
        // The crash sets what the crash test shows it sets (kinematic body, crashed camera,
        // detached parts), so the asserts below check that ResetClicked puts each back.
        Host.Contact(pc.body.gameObject, Play.Ground(pc));
        pc.cameraController.ResetClicked();

        Vector3 position = pc.transform.position;
        Assert.InRange(position.y, 20f, 100f);
        // The unit horizontal vector towards the origin: from (300, y, 400) the length is 500 and
        // inwards is (-0.6, 0, -0.8).
        Vector3 inwards = new Vector3(-position.x, 0f, -position.z) / Vector3.Magnitude(new Vector3(position.x, 0f, position.z));
        // The plane's x axis is its heading: the scene puts the camera at -30 along it and the
        // bullet force along +x.
        Assert.True(Vector3.Magnitude(pc.transform.right - inwards) < 0.001f);
        Assert.Equal(30f, Vector3.Magnitude(pc.rb.velocity), 3);

        Assert.Equal(0.075f, pc.throttleMultiplier);
        Assert.Equal(0.1f, pc.liftMultiplier);
        Assert.False(pc.rb.isKinematic);
        Assert.False(pc.cameraController.isCrashed);
        Assert.Same(pc.gameObject, pc.cameraController.plane);
        Assert.True(pc.isAlive);
        // The crash before the respawn leaves the score at -15, as in the crash test.
        Assert.Equal(-15, pc.score);
        Assert.Equal(5, pc.gameObject.GetComponentsInChildren<PlaneCollisionController>().Count(p => p.isAttached));
    }

    [Fact]
    public void The_camera_follows_above_the_terrain_and_watches_the_wreck()
    {
        PlaneController pc = new GameScene().local;
        Transform cam = pc.cameraController.transform;
        Host.Frame();
        Transform plane = pc.transform;
        // The camera sits at the offset the scene gives it, (-30, 8, 0) in the plane's own axes.
        Assert.True(Vector3.Magnitude(plane.position + plane.right * -30f + plane.up * 8f - cam.position) < 0.01f);

        // The name comes from Vector3.ToString with one decimal; this tile spans x 1000..2000 and
        // z -1000..0, so it lies under (1500, 1, -500).
        Terrain.activeTerrains.Single(t => t.name == "Terrain_(1000.0, 0.0, -1000.0)").height = 50f;
        pc.transform.position = new Vector3(1500f, 1f, -500f);
        Play.Frames(2);
        // 55 is the tile's height of 50 plus 5, so the camera is kept above the ground even though
        // the plane is at y 1.
        Assert.Equal(55f, cam.position.y, 3);

        Host.Contact(pc.body.gameObject, Play.Ground(pc));
        // After a body crash the camera follows the cloned Body part instead of the plane.
        GameObject wreck = pc.cameraController.plane;
        Assert.Equal("Body(Clone)", wreck.name);
        Play.Frames(10);
        Vector3 toWreck = wreck.transform.position - cam.position;
        Assert.True(Vector3.Magnitude(cam.forward - toWreck / Vector3.Magnitude(toWreck)) < 0.001f);
    }

    [Fact]
    public void A_shot_fires_four_bullets_and_a_hit_target_scores_ten()
    {
        PlaneController pc = new GameScene().local;
        Host.Hold(KeyCode.Space);
        Host.Frame();
        BulletController[] bullets = pc.gameObject.GetComponentsInChildren<BulletController>();
        Assert.Equal(4, bullets.Length);
        Host.Release(KeyCode.Space);
        Host.Frame();
        // The bullet's velocity relative to the plane, in the plane's axes; the scene sets
        // bulletForce to 1000 along x, and the range allows 10 either way.
        Vector3 extra = pc.transform.InverseTransformDirection(bullets[0].GetComponent<Rigidbody>().velocity - pc.rb.velocity);
        Assert.InRange(extra.x, 990f, 1010f);

        Host.Contact(bullets[0].gameObject, Play.Target());
        Host.Frame();
        Assert.Equal("10", pc.scoreText.text);
        // 510 frames are 10.2 seconds, after which no bullet is left.
        Play.Frames(510);
        Assert.Empty(Host.Find<BulletController>());
    }

    [Fact]
    public void Each_player_has_one_entry_and_its_changes_reach_the_plane()
    {
        GameScene scene = new GameScene();
        ServerController sC = scene.local.sC;
        // Entries are keyed by netId; the local plane was spawned first, so it holds 1 and the
        // remote plane 2.
        ServerController.PlayerStatList mine = sC._syncPlayerStats.Single(e => e.playerID == scene.local.netId);
        // The remote player still has exactly one entry after the scene's own UpdatePlayerSettings
        // call for it.
        Assert.Single(sC._syncPlayerStats, e => e.playerID == scene.remote.netId);
        Assert.True(mine.isAlive && mine.eA && mine.bA && mine.pA && mine.wA && mine.rA);
        Assert.True(scene.remote.isAlive);

        scene.local.AddScore(10);
        Assert.Equal(10, scene.local.score);
        mine = sC._syncPlayerStats.Single(e => e.playerID == scene.local.netId);
        mine.wA = false;
        mine.isAlive = false;
        // The entry taken from the list is a struct copy, so the edits reach nothing until it is
        // sent back here.
        sC.UpdatePlayerSettings(mine);
        Assert.False(scene.local.isAlive);
        Assert.False(scene.local.wing.gameObject.activeSelf);
        Assert.True(scene.local.eL.gameObject.activeSelf);
        // The update replaced the entry instead of adding one.
        Assert.Equal(2, sC._syncPlayerStats.Count());
    }

    [Fact]
    public void A_part_breaks_off_and_a_body_crash_wrecks_the_plane()
    {
        PlaneController pc = new GameScene().local;
        GameObject ground = Play.Ground(pc);
        Host.Contact(pc.wing.gameObject, ground);
        Assert.False(pc.wing.gameObject.activeSelf);
        Assert.True(pc.wingGone);
        Assert.Equal(0.0001f, pc.liftMultiplier, 6);
        Assert.Equal(0f, pc.rollMult);
        NetworkPartController loose = Host.Find<NetworkPartController>().Single();
        Assert.Equal("Wing(Clone)", loose.name);
        // The loose wing starts with the plane's velocity at the moment it broke off.
        Assert.Equal(pc.rb.velocity, loose.GetComponent<Rigidbody>().velocity);

        Host.Contact(pc.body.gameObject, ground);
        Assert.True(pc.rb.isKinematic);
        Assert.True(pc.cameraController.isCrashed);
        Assert.False(pc.isAlive);
        Assert.Equal(-15, pc.score);
        Assert.Empty(pc.gameObject.GetComponentsInChildren<PlaneCollisionController>());
        Assert.Equal(5, Host.Find<NetworkPartController>().Length);

        // 5040 frames after the crash are 100.8 seconds and the parts remain; 40 frames later, at
        // 101.6 seconds, all of them are gone.
        Play.Frames(5040);
        Assert.Equal(5, Host.Find<NetworkPartController>().Length);
        Play.Frames(40);
        Assert.Empty(Host.Find<NetworkPartController>());
    }

    [Fact]
    public void Targets_appear_every_thirty_seconds_fly_and_go()
    {
        GameScene scene = new GameScene();
        // The constructor's frame has already spawned a target, so First finds one.
        GameObject first = Play.Target();
        Assert.Equal(600f, first.transform.position.y, 3);
        Assert.InRange(first.transform.position.x, -1010f, 2010f);
        Assert.True(first.transform.InverseTransformDirection(first.GetComponent<Rigidbody>().velocity).x > 0f);

        // 1510 frames are 30.2 seconds, just past the thirty at which the second target appears.
        Play.Frames(1510);
        GameObject second = GameObject.FindGameObjectsWithTag("NonLocalPlayer").Single(t => t.layer == 11 && t != first);
        Host.Contact(second, new GameObject("Rock"));
        // The contact destroyed the server's own target, so it now compares equal to null.
        Assert.True(second == null);
        //A client's copy, made from the prefab as its spawn message would, leaves the going to the server
        GameObject seen = Object.Instantiate(scene.game.targetObject);
        Host.Frame();
        Host.Contact(seen, new GameObject("Rock"));
        // The clock now stands at 1 + 1510 + 1 + 4500 = 6012 frames, or 120.24 seconds, by which
        // time the first target has gone.
        Play.Frames(4500);
        Assert.True(first == null);
    }

    [Fact]
    public void Markers_follow_players_in_view_and_hide_or_go()
    {
        GameScene scene = new GameScene();
        PlaneController pc = scene.local;
        // Destroying the target first leaves the remote plane, 300 ahead, as the only other object
        // to mark.
        Host.Contact(Play.Target(), new GameObject("Rock"));
        Host.Frame();
        Assert.Equal(0f, pc.cursor.localPosition.x, 1);
        Assert.True(pc.cursor.localPosition.y > 0f);
        Assert.Equal(2, Play.Markers(pc).Count(m => m.gameObject.activeSelf));

        scene.remote.isAlive = false;
        Host.Frame();
        Assert.Equal(0, Play.Markers(pc).Count(m => m.gameObject.activeSelf));
        scene.remote.isAlive = true;
        Host.Frame();
        Assert.Equal(2, Play.Markers(pc).Count(m => m.gameObject.activeSelf));
        // Moved 300 behind, the remote plane is out of view, so its markers hide.
        scene.remote.transform.position = pc.transform.position - pc.transform.right * 300f;
        Host.Frame();
        Assert.Equal(0, Play.Markers(pc).Count(m => m.gameObject.activeSelf));

        Object.Destroy(scene.remote.gameObject);
        Host.Frame();
        // Once the remote plane is destroyed, its markers are removed and not just hidden.
        Assert.Empty(Play.Markers(pc));
    }

    [Fact]
    public void The_port_field_sets_the_network_port()
    {
        GameScene scene = new GameScene();
        scene.portField.text = "7778";
        scene.lobby.PortValueChanged();
        Assert.Equal(7778, scene.networkManager.networkPort);
    }

    [Fact]
    public void The_waiting_room_spins_and_its_close_button_quits()
    {
        GameScene scene = new GameScene();
        Play.Frames(9);
        // Angles are read back within 0..360, so 356 stands for a turn of -4 degrees.
        Assert.Equal(356f, scene.spinner.transform.localEulerAngles.z, 2);
        scene.waitingRoom.OnClosedClicked();
        Assert.False(Host.running);
    }
}

// What a player and the host do in the tests
static class Play
{
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    public static void Press(KeyCode key)
    {
        // Frame copies held into heldBefore at its end, so GetKeyDown is true during the first
        // frame and GetKeyUp during the second.
        Host.Hold(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    public static GameObject Target()
    {
        // Layer 11 is the one GameScene gives the target prefab, so tagged objects on other layers
        // are skipped.
        return GameObject.FindGameObjectsWithTag("NonLocalPlayer").First(t => t.layer == 11);
    }

    public static GameObject Ground(PlaneController pc)
    {
        // The tile under the plane, as the camera controller finds it, is used as the ground in
        // contacts.
        return pc.cameraController.GetClosestCurrentTerrain(pc.transform.position).gameObject;
    }

    // The HUD's markers: the panel's images that have a sprite (the cursor has none)
    public static Image[] Markers(PlaneController pc)
    {
        return pc.parentPanel.transform.Cast<Transform>().Select(t => t.GetComponent<Image>()).Where(i => i.sprite != null).ToArray();
    }
}
