/*
 * Drives the scene that GameScene builds through a scripted flight. It sets the lobby port,
 * presses and holds keys through Host, and reports collisions with Host.Contact, since the stubs
 * detect none. Run is the only place frames advance. Run keeps the running frame count and the
 * last printed parts and markers in static fields that are shared across calls.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Hosts the game and plays a short round as a player would, printing what the player sees
public static class Program
{
    static GameScene scene;
    static PlaneController plane;
    static string partsShown;
    static string markersShown;
    static int frame;

    public static int Main()
    {
        scene = new GameScene();
        plane = scene.local;

        Console.WriteLine("In the lobby, typing port 7778");
        scene.portField.text = "7778";
        scene.lobby.PortValueChanged();
        Console.WriteLine("port: " + scene.networkManager.networkPort);

        Console.WriteLine("Throttle up twice, then climb with S and roll with A");
        Press(KeyCode.UpArrow);
        Press(KeyCode.UpArrow);
        Host.Hold(KeyCode.S);
        Host.Hold(KeyCode.A);
        Run(50);
        Host.Release(KeyCode.S);
        Host.Release(KeyCode.A);
        Run(50);

        Console.WriteLine("Firing at a target until a bullet hits it");
        // First throws if no active object with this tag is on layer 11. GameScene puts the target
        // prefab on layer 11, so the match is a copy spawned from it.
        GameObject target = GameObject.FindGameObjectsWithTag("NonLocalPlayer").First(g => g.layer == 11);
        Host.Hold(KeyCode.Space);
        BulletController[] bullets;
        // Steps one frame at a time until a bullet shows up under the plane's object; bullets[0]
        // is then the one reported as hitting.
        do
        {
            Run(1);
            bullets = plane.gameObject.GetComponentsInChildren<BulletController>();
        }
        while (bullets.Length == 0);
        Host.Release(KeyCode.Space);
        Run(1);
        Host.Contact(bullets[0].gameObject, target);
        Run(25);

        Console.WriteLine("The wing clips the other plane");
        Host.Contact(plane.wing.gameObject, scene.remote.wing.gameObject);
        Run(25);

        Console.WriteLine("The body hits the ground");
        Host.Contact(plane.body.gameObject, plane.cameraController.GetClosestCurrentTerrain(plane.transform.position).gameObject);
        Run(25);
        Console.WriteLine("camera watches: " + plane.cameraController.plane.name);

        Console.WriteLine("Pressing respawn");
        plane.cameraController.ResetClicked();
        Run(25);
        Console.WriteLine("camera watches: " + plane.cameraController.plane.name);

        Console.WriteLine("Pressing close");
        scene.waitingRoom.OnClosedClicked();
        Run(25);
        Console.WriteLine("Session closed");
        return 0;
    }

    /// <summary>
    /// GetKeyDown is true only while the key is held and was not held at the end of the last frame.
    /// Releasing and running one more frame clears it, so the next Press counts as a new key-down.
    /// </summary>
    static void Press(KeyCode key)
    {
        Host.Hold(key);
        Run(1);
        Host.Release(key);
        Run(1);
    }

    // Runs frames while the session lasts; prints the HUD every 25 frames and each change of the parts and markers shown
    static void Run(int frames)
    {
        // Stops early once Application.Quit has set Host.running to false.
        for (int i = 0; i < frames && Host.running; i++)
        {
            Host.Frame();
            // The frame count carries across calls, so the HUD line falls on every 25th frame of
            // the whole run, not of each call.
            frame++;
            string parts = string.Join(" ", plane.gameObject.GetComponentsInChildren<PlaneCollisionController>().Select(p => p.name));
            //The cursor has no sprite; each marker has one
            string markers = plane.parentPanel.GetComponentsInChildren<Image>().Count(m => m.sprite != null) + " markers";
            // partsShown and markersShown start null, so the first frame run always prints.
            if (parts != partsShown || markers != markersShown)
            {
                Console.WriteLine($"parts shown: {parts}; {markers}");
                partsShown = parts;
                markersShown = markers;
            }
            if (frame % 25 == 0)
            {
                Console.WriteLine($"speed {plane.speedText.text} ({Warning(plane.speedText.color)}), throttle {plane.throttleText.text}, altitude {plane.altitudeText.text} ({Warning(plane.altitudeText.color)}), score {plane.scoreText.text}");
            }
        }
    }

    static string Warning(Color color)
    {
        return color.Equals(Color.red) ? "red" : color.Equals(Color.yellow) ? "yellow" : "white";
    }
}
