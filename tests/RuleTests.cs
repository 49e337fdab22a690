/*
 * Drives the game through the GameScene, Host and Play helpers and pins its rules as xUnit facts
 * and theories. Each test builds a fresh scene, takes the local and, where needed, the remote
 * plane, then presses keys, steps frames or forces contacts. Each test then checks throttle, HUD
 * colours, bullet counts, respawn clearance, terrain lookup, damage, scoring and flight penalties.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the game rests on
public class RuleTests
{
    [Fact]
    public void The_throttle_stays_within_0_and_100()
    {
        PlaneController pc = new GameScene().local;
        // Six presses up must land exactly on 100, and eleven presses down from there must land
        // exactly on 0, so throttle clamps at both ends instead of overshooting.
        for (int i = 0; i < 6; i++)
        {
            Play.Press(KeyCode.UpArrow);
        }
        Assert.Equal(100, pc.throttle);
        for (int i = 0; i < 11; i++)
        {
            Play.Press(KeyCode.DownArrow);
        }
        Assert.Equal(0, pc.throttle);
        Assert.Equal("0", pc.throttleText.text);
    }

    /// <summary>
    /// Rows three and four keep the height at 100 and change only the speed from 50 to 90, so the
    /// speed colour turns yellow on its own while the altitude stays white.
    /// </summary>
    [Theory]
    [InlineData(600f, 10f, "red", "red")]
    [InlineData(520f, 18f, "yellow", "yellow")]
    [InlineData(100f, 50f, "white", "white")]
    [InlineData(100f, 90f, "white", "yellow")]
    public void The_HUD_warns_of_height_and_speed(float height, float speed, string altitudeColour, string speedColour)
    {
        PlaneController pc = new GameScene().local;
        pc.transform.position = new Vector3(500f, height, 500f);
        // The plane's forward is its right axis, the same axis the respawn test casts along.
        pc.rb.velocity = pc.transform.right * speed;
        Host.Frame();
        Assert.Equal(altitudeColour, Colour(pc.altitudeText.color));
        Assert.Equal(speedColour, Colour(pc.speedText.color));
    }

    [Fact]
    public void A_shot_follows_five_fixed_steps_after_the_last()
    {
        new GameScene();
        Host.Hold(KeyCode.Space);
        // Ten frames with fire held must leave exactly eight bullets in the scene.
        Play.Frames(10);
        Assert.Equal(8, Host.Find<BulletController>().Length);
    }

    [Fact]
    public void The_way_ahead_of_a_new_start_is_clear_of_the_terrain()
    {
        PlaneController pc = new GameScene().local;
        // Raising this tile to 500 gives respawns high ground to clear, and fifty respawns test a
        // range of start points rather than a single one.
        Terrain.activeTerrains.Single(t => t.name == "Terrain").height = 500f;
        for (int i = 0; i < 50; i++)
        {
            pc.Respawn();
            Assert.False(Physics.Raycast(pc.transform.position, pc.transform.right, 400f));
            float ground = pc.cameraController.GetClosestCurrentTerrain(pc.transform.position).SampleHeight(pc.transform.position);
            Assert.InRange(pc.transform.position.y, ground + 20f, ground + 100f);
        }
    }

    /// <summary>
    /// Tile names carry their corners 1000 units apart, so z = -1 already falls in the tile at
    /// -1000, and a point at 5000 has no tile and yields null.
    /// </summary>
    [Theory]
    [InlineData(500f, 500f, "Terrain")]
    [InlineData(0f, 0f, "Terrain")]
    [InlineData(-500f, 1500f, "Terrain_(-1000.0, 0.0, 1000.0)")]
    [InlineData(1500f, -1f, "Terrain_(1000.0, 0.0, -1000.0)")]
    [InlineData(5000f, 5000f, null)]
    public void The_terrain_under_a_point_is_found_by_its_tile_name(float x, float z, string name)
    {
        PlaneController pc = new GameScene().local;
        Terrain terrain = pc.cameraController.GetClosestCurrentTerrain(new Vector3(x, 0f, z));
        Assert.Equal(name, terrain == null ? null : terrain.name);
    }

    [Fact]
    public void Own_bullets_and_own_fresh_debris_do_not_hurt_but_others_do()
    {
        GameScene scene = new GameScene();
        PlaneController pc = scene.local;
        Host.Hold(KeyCode.Space);
        Host.Frame();
        Host.Release(KeyCode.Space);
        Host.Frame();
        // The plane's own bullet touches its wing, and the wing must stay on with no score given.
        Host.Contact(pc.wing.gameObject, Host.Find<BulletController>()[0].gameObject);
        Assert.True(pc.wing.GetComponent<PlaneCollisionController>().isAttached);
        Assert.Equal(0, pc.score);

        scene.remote.CmdSpawnBullets(scene.remote.gameObject, 0f, Vector3.zero, Time.time, scene.remote.netId);
        Host.Frame();
        // A remote bullet detaches the same wing and gives the remote plane 35.
        Host.Contact(pc.wing.gameObject, Host.Find<BulletController>().First(b => b.senderID == scene.remote.netId).gameObject);
        Assert.False(pc.wing.GetComponent<PlaneCollisionController>().isAttached);
        Assert.Equal(35, scene.remote.score);

        NetworkPartController debris = Host.Find<NetworkPartController>().Single();
        // Fresh debris from the plane's own part is harmless, but after 55 frames the same debris
        // knocks the rudder off.
        Host.Contact(pc.rudder.gameObject, debris.gameObject);
        Assert.True(pc.rudder.GetComponent<PlaneCollisionController>().isAttached);
        Play.Frames(55);
        Host.Contact(pc.rudder.gameObject, debris.gameObject);
        Assert.False(pc.rudder.gameObject.activeSelf);

        // A part spawned by the remote plane hurts at once, with no grace period.
        scene.remote.CmdSpawnObjects("Elevator", Vector3.zero, Quaternion.Euler(Vector3.zero), false, scene.remote.gameObject);
        Host.Contact(pc.eL.gameObject, Host.Find<NetworkPartController>().Single(p => p.parentNetID == scene.remote.netId).gameObject);
        Assert.False(pc.eL.gameObject.activeSelf);
    }

    [Fact]
    public void A_bullet_scores_ten_for_a_player_and_thirty_five_for_a_part_and_bounces_once()
    {
        GameScene scene = new GameScene();
        PlaneController pc = scene.local;
        Host.Hold(KeyCode.Space);
        Host.Frame();
        BulletController[] bullets = pc.gameObject.GetComponentsInChildren<BulletController>();
        Host.Frame();
        Host.Contact(bullets[0].gameObject, scene.remote.gameObject);
        Assert.Equal(10, pc.score);
        Host.Contact(bullets[1].gameObject, scene.remote.wing.gameObject);
        // A hit on a player adds 10 and a hit on a part adds 35, giving 10 + 35 = 45.
        Assert.Equal(45, pc.score);

        Assert.False(bullets[0] == null);
        Host.Contact(bullets[0].gameObject, new GameObject("Rock"));
        // Unity's overloaded equality treats a destroyed object as null. So a bullet that survived
        // hitting a player must be gone after it hits a plain object.
        Assert.True(bullets[0] == null);
    }

    [Fact]
    public void Each_lost_part_changes_the_flight_its_own_way()
    {
        PlaneController pc = new GameScene().local;
        GameObject ground = Play.Ground(pc);
        Host.Contact(pc.eL.gameObject, ground);
        // Losing the left elevator sets a pitch offset of 2 and cuts lift to 0.05. Losing the
        // rudder later must leave that lift value unchanged.
        Assert.Equal(2f, pc.pitchOffset);
        Assert.Equal(0.05f, pc.liftMultiplier);
        Host.Contact(pc.propellorTR.gameObject, ground);
        Assert.Equal(0f, pc.throttleMultiplier);
        Host.Contact(pc.rudder.gameObject, ground);
        Assert.True(pc.rudderGone);
        Assert.Equal(0.05f, pc.liftMultiplier);
    }

    [Fact]
    public void An_empty_port_field_is_not_a_number()
    {
        GameScene scene = new GameScene();
        scene.portField.text = "";
        // An empty port field must raise FormatException rather than fall back to a default port.
        Assert.Throws<FormatException>(() => scene.lobby.PortValueChanged());
    }

    static string Colour(Color color)
    {
        // Exact matches map to names, and any other colour prints its value so that a failed
        // assertion shows what was actually drawn.
        return color.Equals(Color.red) ? "red" : color.Equals(Color.yellow) ? "yellow" : color.Equals(Color.white) ? "white" : color.ToString();
    }
}
