/*
 * Builds three of the bus game's scenes in code. Each entry returns 0 when it finishes, or 2 after
 * printing a usage line for bad arguments. Every scene first calls Host.Reset and creates
 * GameObjects carrying the game's components. It then drives Host.Frame in loops bounded by game
 * time or a frame cap, printing what happened: the loading screen's draws, which level points stay
 * shown as the player is moved onto each, and when traffic waypoints vanish. Objects are tested
 * with Unity's implicit bool, so a destroyed object counts as gone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The bus game's scenes: the loading screen, a level with its pickups and drops, and the traffic
/// cars on their waypoints with a crash into the bus.
/// </summary>
public static class BusScenes
{
    /// <summary>
    /// Invariant culture keeps argument parsing and printed numbers the same on every machine
    /// locale, so 3.2 always prints as 3.20 and never as 3,20.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// The rectangles set below stay in 1280x800 coordinates whatever window size is requested.
    /// </summary>
    public static int Loading(string[] args)
    {
        int width = 0, height = 0;
        // Both values must be positive integers. A zero, a negative, a non-numeric value or any
        // other argument count prints usage and returns 2.
        if (args.Length != 2 || !int.TryParse(args[0], NumberStyles.Integer, Inv, out width) || width <= 0
            || !int.TryParse(args[1], NumberStyles.Integer, Inv, out height) || height <= 0)
        {
            return Usage("loading WIDTH HEIGHT");
        }

        Host.Reset();
        Screen.SetResolution(width, height, false);
        loading screen = new GameObject("Loading").AddComponent<loading>();
        screen.back = new Rect(0, 0, 1280, 800);
        screen.rect_back = new GUIStyle();
        // The 200x60 box at (540, 370) is centred on 1280x800: 540 + 100 = 640 and 370 + 30 = 400.
        screen.rect_loading = new Rect(540, 370, 200, 60);
        screen.loadingA = new GUIStyle();

        Console.WriteLine("Loading screen at " + width + "x" + height + ", laid out for 1280x800");
        // Host.Draws is printed after a single frame, before the clock loop below runs more
        // frames.
        Host.Frame();
        Console.WriteLine("OnGUI draws (frame " + Time.frameCount + "):");
        foreach (DrawCall draw in Host.Draws)
            Console.WriteLine("  " + draw);
        // The exit is set by game time, not frame count: frames are stepped until Time.time
        // reaches 3.2 s, so the printed frame count depends on the host's frame time. A null
        // loadedLevelName means nothing was set.
        while (Time.time < 3.2f)
            Host.Frame();
        Console.WriteLine("After " + Time.frameCount + " frames (" + F(Time.time) + " s): scene asked for " + (Application.loadedLevelName ?? "none"));
        return 0;
    }

    public static int Level(string[] args)
    {
        int level = 0;
        // Any integer is accepted, zero and negative included. No range check is made here.
        if (args.Length != 1 || !int.TryParse(args[0], NumberStyles.Integer, Inv, out level))
            return Usage("level N");

        Host.Reset();
        // The preference is written before the first frame, so components that start on that frame
        // can already read it.
        PlayerPrefs.SetInt("level", level);
        SetActive set = new GameObject("Level").AddComponent<SetActive>();
        // Pickups (12 at z = 20) and drops (10 at z = 40) get trigger colliders and TrafficDirect.
        // Passengers (13 at z = 60) and cars (7 at z = 80) are bare objects that only feed the
        // shown listing. In each group, slot i sits at x = 10 * i; for example, Drop3 is at (30,
        // 0, 40).
        set.PickupPositions = Slots("Pickup", 12, 20f, true);
        set.DropPositions = Slots("Drop", 10, 40f, true);
        set.Passengers = Slots("Passenger", 13, 60f, false);
        set.Cars = Slots("Car", 7, 80f, false);
        GameObject player = new GameObject("Player");
        // The player carries the Player tag and a non-trigger sphere collider. It starts at z =
        // -20, away from every slot row.
        player.tag = "Player";
        player.transform.position = new Vector3(0, 0, -20);
        player.AddComponent<SphereCollider>();

        secondarycamera cameras = new GameObject("Cameras").AddComponent<secondarycamera>();
        cameras.Firstcam = CameraObject("Firstcam");
        cameras.Secondcam = CameraObject("Secondcam");
        cameras.Thirdcam = CameraObject("Thirdcam");
        GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        cylinder.transform.position = new Vector3(-50, 0, 0);
        cylinder.AddComponent<rotateCylinder>();

        Console.WriteLine("Level " + level + " (PlayerPrefs \"level\" = " + PlayerPrefs.GetInt("level") + ")");
        Host.Frame();
        Console.WriteLine("Start: shown " + Shown(set));
        // Each pass finds the first existing, active pickup (drops only after that), teleports the
        // player onto it and steps frames until that point is destroyed. Time.frameCount is never
        // reset, so frame 500 caps the whole scene. A point that is only deactivated, not
        // destroyed, keeps the inner loop running until frame 500.
        GameObject point;
        while ((point = FirstShownPoint(set)) != null && Time.frameCount < 500)
        {
            player.transform.position = point.transform.position;
            // The name is saved before waiting, because the point is destroyed by the time the
            // line is printed.
            string name = point.name;
            while (point && Time.frameCount < 500)
                Host.Frame();
            // One more frame runs after the removal, before listing what is shown.
            Host.Frame();
            Console.WriteLine("Player reached " + name + " at " + player.transform.position + " (frame " + Time.frameCount + "): shown " + Shown(set));
        }
        Console.WriteLine("No pickup or drop shown after " + Time.frameCount + " frames");
        // Reports whether each camera object is active at the end of the run.
        foreach (GameObject camera in new[] { cameras.Firstcam, cameras.Secondcam, cameras.Thirdcam })
            Console.WriteLine(camera.name + ": " + (camera.activeSelf ? "shown" : "hidden"));
        Console.WriteLine("Cylinder after " + Time.frameCount + " frames: angle " + F(cylinder.transform.eulerAngles.y) + " degrees about Y");
        return 0;
    }

    public static int Traffic(string[] args)
    {
        if (args.Length != 0)
            return Usage("traffic");

        Host.Reset();
        const float step = 10f;
        // global:: is needed because inside BusScenes the simple name Traffic binds to this
        // method, not to the component type.
        global::Traffic car = TrafficCar("Car7").AddComponent<global::Traffic>();
        Traffic1 car11 = TrafficCar("Car11").AddComponent<Traffic1>();
        car.step = car11.step = step;
        List<GameObject> waypoints = new List<GameObject>();
        // Waypoints also places each car. Car7 circles the origin and Car11 circles (0, 0, 30),
        // and both start 6 units along +Z from their centre.
        waypoints.AddRange(Waypoints(car, 7, new Vector3(0, 0, 0)));
        waypoints.AddRange(Waypoints(car11, 11, new Vector3(0, 0, 30)));
        Console.WriteLine("Traffic: Car7 on 7 waypoints from " + car.transform.position + ", Car11 on 11 waypoints from "
            + car11.transform.position + ", step " + F(step) + " units/s at 60 frames/s");

        // A waypoint leaves the list once it has been destroyed. The loop ends when all 18
        // waypoints of both cars are gone, or at frame 2000.
        while (waypoints.Count > 0 && Time.frameCount < 2000)
        {
            Host.Frame();
            // The loop walks a copy, because removing from the List inside its own foreach would
            // throw InvalidOperationException.
            foreach (GameObject waypoint in waypoints.ToArray())
            {
                if (waypoint)
                    continue;
                waypoints.Remove(waypoint);
                // Waypoint names begin with their car's name, such as "Car11 W4". "Car11" never
                // starts with "Car7", so the prefix picks the right car.
                Transform by = waypoint.name.StartsWith("Car7") ? car.transform : car11.transform;
                Console.WriteLine("Frame " + Time.frameCount + " (" + F(Time.time) + " s): " + waypoint.name + " consumed, car at "
                    + by.position + ", heading " + F(by.eulerAngles.y));
            }
        }
        Host.Frame();
        Console.WriteLine("Car7 final position " + car.transform.position + " after " + Time.frameCount + " frames");
        Console.WriteLine("Car11 final position " + car11.transform.position + " after " + Time.frameCount + " frames");

        // The crash car, carrying test, and the tagged Bus start 4 units apart along Z.
        GameObject crash = new GameObject("Crash car");
        crash.transform.position = new Vector3(-30, 0, 0);
        crash.AddComponent<SphereCollider>();
        crash.AddComponent<test>();
        GameObject bus = new GameObject("Bus");
        bus.tag = "Bus";
        bus.transform.position = new Vector3(-30, 0, 4);
        bus.AddComponent<SphereCollider>();
        Console.WriteLine("Crash car carrying test drives from " + crash.transform.position + " into the Bus at " + bus.transform.position);
        // The crash car moves 0.5 units toward the bus before each frame, so it reaches the bus
        // after 8 frames and then stays there. The loop ends once loadedLevelName is set or at
        // absolute frame 2100, so only what the traffic run left of that cap is available here.
        while (Application.loadedLevelName == null && Time.frameCount < 2100)
        {
            crash.transform.position = Vector3.MoveTowards(crash.transform.position, bus.transform.position, 0.5f);
            Host.Frame();
        }
        Console.WriteLine("Scene asked for: " + (Application.loadedLevelName ?? "none") + ", crash car at " + crash.transform.position);
        return 0;
    }

    /// <summary>
    /// Writes the scene's argument pattern to stderr and returns exit code 2, which each scene
    /// passes on unchanged.
    /// </summary>
    static int Usage(string args)
    {
        Console.Error.WriteLine("usage: dotnet run --project example -- " + args);
        return 2;
    }

    /// <summary>
    /// Creates count objects named name0, name1 and so on, at x = 10 * i on the row z. When point
    /// is true, each one becomes a trigger carrying TrafficDirect.
    /// </summary>
    static GameObject[] Slots(string name, int count, float z, bool point)
    {
        GameObject[] slots = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            slots[i] = new GameObject(name + i);
            slots[i].transform.position = new Vector3(i * 10f, 0, z);
            if (point)
            {
                slots[i].AddComponent<SphereCollider>().isTrigger = true;
                slots[i].AddComponent<TrafficDirect>();
            }
        }
        return slots;
    }

    static GameObject CameraObject(string name)
    {
        GameObject camera = new GameObject(name);
        camera.AddComponent<Camera>();
        return camera;
    }

    /// <summary>
    /// Pickups are searched before drops, so a drop is visited only when no pickup is left active.
    /// </summary>
    static GameObject FirstShownPoint(SetActive set)
    {
        foreach (GameObject slot in Concat(set.PickupPositions, set.DropPositions))
        {
            if (slot && slot.activeSelf)
                return slot;
        }
        return null;
    }

    /// <summary>
    /// Lists the active slots of all four groups, in the order pickups, drops, passengers, cars.
    /// Destroyed slots fail the implicit bool and are skipped.
    /// </summary>
    static string Shown(SetActive set)
    {
        List<string> names = new List<string>();
        foreach (GameObject slot in Concat(Concat(set.PickupPositions, set.DropPositions), Concat(set.Passengers, set.Cars)))
        {
            if (slot && slot.activeSelf)
                names.Add(slot.name);
        }
        return names.Count == 0 ? "nothing" : string.Join(" ", names);
    }

    static GameObject[] Concat(GameObject[] a, GameObject[] b)
    {
        GameObject[] all = new GameObject[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }

    static GameObject TrafficCar(string name)
    {
        GameObject car = new GameObject(name);
        car.tag = "Traffic";
        car.AddComponent<SphereCollider>();
        return car;
    }

    /// <summary>
    /// Places the waypoints 30 degrees apart on a circle of radius 6 about the center, with the car
    /// at the circle's start, and assigns them to the car's direction1, direction2, ... fields.
    /// </summary>
    static GameObject[] Waypoints(MonoBehaviour car, int count, Vector3 center)
    {
        // This is angle 0 on the circle: sin 0 = 0 and cos 0 = 1 give center + (0, 0, 6).
        car.transform.position = center + new Vector3(0, 0, 6);
        GameObject[] waypoints = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Waypoint n lies n * 30 degrees clockwise from +Z when seen from above. For example,
            // W1 is at center + (3, 0, 5.20) and W3 at center + (6, 0, 0). Car7's 7 points end at
            // 210 degrees and Car11's 11 at 330 degrees.
            float angle = (i + 1) * 30f * Mathf.Deg2Rad;
            waypoints[i] = new GameObject(car.gameObject.name + " W" + (i + 1));
            waypoints[i].transform.position = center + new Vector3(6f * Mathf.Sin(angle), 0, 6f * Mathf.Cos(angle));
            waypoints[i].AddComponent<SphereCollider>().isTrigger = true;
            waypoints[i].AddComponent<TrafficDirect1>();
            // The car's class must declare a public instance field directionN for every waypoint.
            // If one is missing, GetField returns null and SetValue throws NullReferenceException.
            car.GetType().GetField("direction" + (i + 1)).SetValue(car, waypoints[i].transform);
        }
        return waypoints;
    }

    static string F(float value)
    {
        return value.ToString("0.00", Inv);
    }
}
