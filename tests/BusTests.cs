using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BusTests
{
    public BusTests()
    {
        Host.Reset();
    }

    [Theory]
    [InlineData(typeof(Traffic), 7)]
    [InlineData(typeof(Traffic1), 11)]
    public void TrafficCarConsumesItsWaypointsInOrderAndStaysAtTheLast(Type mover, int count)
    {
        GameObject car = Car(mover, 10f);
        // Waypoints step 3 along x while z alternates 2, 0, 2, so with count 7 the last is at (21,
        // 0, 2); each is a trigger point expected to vanish when reached.
        List<GameObject> waypoints = Enumerable.Range(1, count).Select(i => Waypoint(mover, car, i, new Vector3(i * 3f, 0, i % 2 * 2f), true)).ToList();
        List<int> consumed = new List<int>();

        // consumed records each index in the frame its destruction is first seen, so the order
        // check fails if a later waypoint goes first.
        for (int frame = 0; frame < 600 && consumed.Count < count; frame++)
        {
            Host.Frame();
            consumed.AddRange(Enumerable.Range(1, count).Where(i => !waypoints[i - 1] && !consumed.Contains(i)));
        }
        // After one more frame the car must not have moved at all: Assert.Equal uses
        // Vector3.Equals, which compares components with no tolerance.
        Vector3 end = car.transform.position;
        Host.Frame();

        Assert.Equal(Enumerable.Range(1, count), consumed);
        Assert.True(Vector3.Distance(end, new Vector3(count * 3f, 0, count % 2 * 2f)) <= 1f);
        Assert.Equal(end, car.transform.position);
    }

    [Theory]
    [InlineData(typeof(Traffic), 7)]
    [InlineData(typeof(Traffic1), 11)]
    public void CarThatReachesItsLastWaypointKeepsItsHeading(Type mover, int count)
    {
        GameObject car = Car(mover, 30f);
        // Only the last waypoint is set, behind the car at z = -6 and without a trigger; the car
        // must stop exactly on it, facing -z.
        Waypoint(mover, car, count, new Vector3(0, 0, -6f), false);
        for (int frame = 0; frame < 60; frame++)
            Host.Frame();

        Assert.Equal(new Vector3(0, 0, -6f), car.transform.position);
        Assert.InRange(car.transform.eulerAngles.y, 170f, 190f);
    }

    [Theory]
    [InlineData("Traffic", true)]
    [InlineData("Player", false)]
    public void WaypointIsConsumedOnlyByTraffic(string tag, bool consumed)
    {
        // The car stands 0.9 units from a TrafficDirect1 point and only its tag varies; the point
        // must be destroyed within one frame for Traffic and kept for Player.
        GameObject waypoint = Point<TrafficDirect1>(Vector3.zero);
        Collider(new GameObject("Car") { tag = tag }, new Vector3(0, 0, 0.9f));
        Host.Frame();
        Assert.Equal(consumed, waypoint == null);
    }

    [Theory]
    [InlineData("Player", true)]
    [InlineData("Traffic", false)]
    public void PickupOrDropIsReachedOnlyByThePlayer(string tag, bool reached)
    {
        GameObject point = Point<TrafficDirect>(Vector3.zero);
        Collider(new GameObject("Driver") { tag = tag }, new Vector3(0.5f, 0, 0));
        Host.Frame();
        Assert.Equal(reached, point == null);
    }

    [Fact]
    public void LevelStartHidesEverySlotAndShowsTheStoredLevelsSet()
    {
        // With level 2 stored, only D1, P1, S1, S2, C1 and C2 remain active, listed in Level's
        // order of drops, pickups, passengers, cars.
        PlayerPrefs.SetInt("level", 2);
        GameObject[] all = Level();
        Host.Frame();

        Assert.Equal("D1 P1 S1 S2 C1 C2", Shown(all));
    }

    [Theory]
    [InlineData(3, "P2 P3|P3|D3|")]
    [InlineData(4, "D4 P4|D4|P5 P11|P11|D5|")]
    [InlineData(5, "P6|D6|P7|D7|")]
    [InlineData(6, "P8|D8|P9 P10|P10|D9|")]
    [InlineData(0, "")]
    [InlineData(7, "")]
    public void LaterPointsAppearOnlyOnceTheEarlierOnesAreDestroyed(int level, string stages)
    {
        PlayerPrefs.SetInt("level", level);
        GameObject[] all = Level();
        List<string> seen = new List<string>();

        // Each pass records the active pickups and drops, then destroys the first pickup, or the
        // first drop if none is left. Level 3 traces P2 P3, then P3, then D3, then nothing, giving
        // P2 P3|P3|D3| with a trailing bar for the empty stage; levels 0 and 7 show nothing at
        // once and give an empty string.
        for (Host.Frame(); seen.Count < 10; Host.Frame())
        {
            GameObject[] points = all.Where(p => p && p.activeSelf && (p.name[0] == 'P' || p.name[0] == 'D')).ToArray();
            seen.Add(string.Join(" ", points.Select(p => p.name)));
            if (points.Length == 0)
                break;
            GameObject.DestroyImmediate(points.FirstOrDefault(p => p.name[0] == 'P') ?? points[0]);
        }

        Assert.Equal(stages, string.Join("|", seen));
    }

    [Theory]
    [InlineData("Bus", "GameOver")]
    [InlineData("Traffic", null)]
    public void CollisionWithTheBusEndsTheGame(string tag, string scene)
    {
        // The car carries the test script; a Bus-tagged object touching it loads GameOver, while a
        // Traffic one leaves the level name null.
        Collider(new GameObject("Car"), Vector3.zero).gameObject.AddComponent<test>();
        Collider(new GameObject("Other") { tag = tag }, new Vector3(0, 0, 0.8f));
        Host.Frame();
        Assert.Equal(scene, Application.loadedLevelName);
    }

    [Fact]
    public void LoadingScreenDrawsItsBoxesAndAsksForTheMenuAfterThreeSeconds()
    {
        Screen.SetResolution(1280, 800, false);
        LoadingScreen();

        Host.Frame(0.5f);
        Assert.Equal(new[] { "", "LOADING...." }, Host.Draws.Select(d => d.text));
        Assert.Equal(new[] { 0f, 0f, 1280f, 800f, 540f, 370f, 200f, 60f }, Boxes());
        // Six half-second frames reach 3.0 s with no load yet; the seventh, at 3.5 s, asks for
        // MainMenu.
        for (int frame = 1; frame < 6; frame++)
            Host.Frame(0.5f);
        Assert.Null(Application.loadedLevelName);
        Host.Frame(0.5f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    /// <summary>
    /// rect_loading scales per axis against 1280x800: at 1920x1080, x = 540 * 1.5 = 810, y = 370 *
    /// 1.35 = 499.5, w = 200 * 1.5 = 300, h = 60 * 1.35 = 81, while the back box fills the screen.
    /// </summary>
    [Theory]
    [InlineData(1920, 1080, 810f, 499.5f, 300f, 81f)]
    [InlineData(640, 400, 270f, 185f, 100f, 30f)]
    [InlineData(1024, 768, 432f, 355.2f, 160f, 57.6f)]
    public void LoadingLayoutScalesToTheScreen(int width, int height, float x, float y, float w, float h)
    {
        Screen.SetResolution(width, height, false);
        LoadingScreen();
        Host.Frame();
        Assert.Equal(new[] { 0f, 0f, width, height, x, y, w, h }, Boxes(), new FloatNear());
    }

    [Fact]
    public void SecondaryCamerasAreHiddenAtStart()
    {
        secondarycamera cameras = new GameObject("Cameras").AddComponent<secondarycamera>();
        cameras.Firstcam = new GameObject("1");
        cameras.Secondcam = new GameObject("2");
        cameras.Thirdcam = new GameObject("3");
        Host.Frame();
        Assert.All(new[] { cameras.Firstcam, cameras.Secondcam, cameras.Thirdcam }, c => Assert.False(c.activeSelf));
    }

    [Fact]
    public void CylinderTurnsOneDegreeAboutYEachFrame()
    {
        rotateCylinder cylinder = new GameObject("Cylinder").AddComponent<rotateCylinder>();
        // Thirty frames of 0.1 s give 30 degrees, so the turn is one degree per frame regardless
        // of delta time.
        for (int frame = 0; frame < 30; frame++)
            Host.Frame(0.1f);
        Assert.Equal(new Vector3(0, 30, 0), cylinder.transform.eulerAngles, new VectorNear());
    }

    [Theory]
    [InlineData(typeof(Traffic), "2 5 7")]
    [InlineData(typeof(Traffic1), "1 9 10 11")]
    public void CarHeadsForTheLowestAssignedWaypointLeft(Type mover, string assigned)
    {
        GameObject car = Car(mover, 30f);
        // Waypoints sit on a radius-10 circle; each pass resets the car to the origin and expects
        // one frame to move it 0.5 units toward the lowest index left. Both sets hold the last
        // index, 7 or 11, since without it nothing moves, as the next test checks.
        GameObject[] waypoints = assigned.Split(' ').Select(int.Parse).Select(i => Waypoint(mover, car, i,
            new Vector3(10f * Mathf.Sin(i * 0.5f), 0, 10f * Mathf.Cos(i * 0.5f)), false)).ToArray();
        foreach (GameObject waypoint in waypoints)
        {
            car.transform.position = Vector3.zero;
            Host.Frame();
            Assert.Equal(waypoint.transform.position.normalized * 0.5f, car.transform.position, new VectorNear());
            GameObject.DestroyImmediate(waypoint);
        }
    }

    [Theory]
    [InlineData(typeof(Traffic), 7)]
    [InlineData(typeof(Traffic1), 11)]
    public void NothingMovesWhileTheLastWaypointIsUnassigned(Type mover, int count)
    {
        GameObject car = Car(mover, 30f);
        for (int i = 1; i < count; i++)
            Waypoint(mover, car, i, new Vector3(i, 0, 5f), false);
        Host.Frame();
        Assert.Equal(Vector3.zero, car.transform.position);
        Assert.Equal(Quaternion.identity, car.transform.rotation);
    }

    /// <summary>
    /// 10 drop, 12 pickup, 13 passenger and 7 car slots, returned in that order, which Shown and
    /// the stage test rely on.
    /// </summary>
    static GameObject[] Level()
    {
        SetActive set = new GameObject("Level").AddComponent<SetActive>();
        set.DropPositions = Slots("D", 10);
        set.PickupPositions = Slots("P", 12);
        set.Passengers = Slots("S", 13);
        set.Cars = Slots("C", 7);
        return set.DropPositions.Concat(set.PickupPositions).Concat(set.Passengers).Concat(set.Cars).ToArray();
    }

    static GameObject[] Slots(string prefix, int count)
    {
        return Enumerable.Range(0, count).Select(i => new GameObject(prefix + i)).ToArray();
    }

    static string Shown(GameObject[] all)
    {
        return string.Join(" ", all.Where(o => o && o.activeSelf).Select(o => o.name));
    }

    static void LoadingScreen()
    {
        loading screen = new GameObject("Loading").AddComponent<loading>();
        screen.back = new Rect(0, 0, 1280, 800);
        screen.rect_loading = new Rect(540, 370, 200, 60);
    }

    static float[] Boxes()
    {
        return Host.Draws.SelectMany(d => new[] { d.rect.x, d.rect.y, d.rect.width, d.rect.height }).ToArray();
    }

    static SphereCollider Collider(GameObject gameObject, Vector3 position)
    {
        gameObject.transform.position = position;
        return gameObject.AddComponent<SphereCollider>();
    }

    static GameObject Point<T>(Vector3 position) where T : Component
    {
        GameObject point = new GameObject("Point");
        Collider(point, position).isTrigger = true;
        point.AddComponent<T>();
        return point;
    }

    /// <summary>
    /// step must be a public instance field of the mover, or GetField gives null and SetValue
    /// throws; the Traffic tag lets trigger waypoints accept the car.
    /// </summary>
    static GameObject Car(Type mover, float step)
    {
        GameObject car = new GameObject("Car") { tag = "Traffic" };
        Collider(car, Vector3.zero);
        MonoBehaviour behaviour = (MonoBehaviour)car.AddComponent(mover);
        mover.GetField("step").SetValue(behaviour, step);
        return car;
    }

    /// <summary>
    /// The waypoint's transform goes into the mover's directionN field; trigger waypoints are
    /// TrafficDirect1 points, the rest plain objects positioned through their existing transform.
    /// </summary>
    static GameObject Waypoint(Type mover, GameObject car, int index, Vector3 position, bool trigger)
    {
        GameObject waypoint = trigger ? Point<TrafficDirect1>(position) : new GameObject("W" + index) { transform = { position = position } };
        mover.GetField("direction" + index).SetValue(car.GetComponent(mover), waypoint.transform);
        return waypoint;
    }

    /// <summary>
    /// Both comparers allow a difference under 1e-3 and hash every value to 0, so Equals alone
    /// decides.
    /// </summary>
    class FloatNear : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-3f;

        public int GetHashCode(float value) => 0;
    }

    class VectorNear : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 1e-3f;

        public int GetHashCode(Vector3 value) => 0;
    }
}
