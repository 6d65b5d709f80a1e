/*
 * Builds and runs the sky scene from a local time, latitude, longitude and whole-hour UTC offset
 * given on the command line. After Host.Reset it assembles the sky object's renderer, star map,
 * stars, near bodies and atmosphere. It then puts scene lighting on the Sun, adds a main camera
 * with atmospheric perspective and two clouds, and runs four frames. It prints the time, the
 * bodies' and stars' horizontal positions, the Sun light, the draws and the clouds. With the
 * editor argument it also repaints a scene view twice, with renderInEditor on and then off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The sky scene: a SkyRenderer with a star map, distant stars, a Sun, a Moon and a fixed body and
/// an atmosphere, the Sun's light, and a main camera with atmospheric perspective.
/// </summary>
public static class SkyScene
{
    const string Usage = "usage: dotnet run --project example -- sky LOCALTIME LATITUDE LONGITUDE TIMEZONE [editor]";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static int Run(string[] args)
    {
        DateTime localTime;
        float latitude, longitude;
        int timeZone;
        // The accepted times are a date with minutes, a date with seconds, or a date alone, which
        // parses as midnight.
        string[] formats = { "yyyy-MM-dd'T'HH:mm", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd" };
        // Usage is printed and 2 returned for: fewer than 4 or more than 5 arguments, a fifth
        // argument that is not exactly "editor", an unparsable time, |latitude| > 90, |longitude|
        // > 180, or an offset outside -12..14. A fractional offset such as 5.5 fails int parsing.
        if (args.Length < 4 || args.Length > 5 || (args.Length == 5 && args[4] != "editor")
            || !DateTime.TryParseExact(args[0], formats, Inv, DateTimeStyles.None, out localTime)
            || !float.TryParse(args[1], NumberStyles.Float, Inv, out latitude) || Math.Abs(latitude) > 90f
            || !float.TryParse(args[2], NumberStyles.Float, Inv, out longitude) || Math.Abs(longitude) > 180f
            || !int.TryParse(args[3], NumberStyles.Integer, Inv, out timeZone) || timeZone < -12 || timeZone > 14)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        bool editor = args.Length > 4 && args[4] == "editor";

        Host.Reset();
        // The flags are set before SkyRenderer is added below, so it already sees editor mode when
        // it is enabled.
        if (editor)
        {
            // As the editor runs the scene when not playing: SkyRenderer hooks itself to the scene view.
            Application.isEditor = true;
            Application.isPlaying = false;
        }
        GameObject sky = new GameObject("Sky");
        SkyRenderer skyRenderer = sky.AddComponent<SkyRenderer>();
        // The ticks of the parsed local clock time go in unchanged. The UTC offset travels
        // separately, with the observer's location.
        skyRenderer.localTime = new UniversalTime(localTime.Ticks);
        skyRenderer.observerLocation = new GeoCoordinates { latitude = latitude, longitude = longitude, timeZone = timeZone };

        DistantStarMap starMap = sky.AddComponent<DistantStarMap>();
        starMap.texture = new Texture2D(64, 32) { name = "StarMapTexture" };
        starMap.brightness = 0.5f;
        starMap.pixelPositionObject1 = new Vector2(0.4f, 0.02f);
        // The map's two reference objects use the same equatorial coordinates as the Polaris and
        // Sirius entries below.
        starMap.celestialPositionObject1 = Equatorial(37.95f, 89.26f);
        starMap.pixelPositionObject2 = new Vector2(0.58f, 0.59f);
        starMap.celestialPositionObject2 = Equatorial(101.29f, -16.72f);

        DistantStars stars = sky.AddComponent<DistantStars>();
        stars.distantStars.Add(Star("Polaris", 37.95f, 89.26f, 2.0f, new Color(1f, 0.95f, 0.85f)));
        stars.distantStars.Add(Star("Sirius", 101.29f, -16.72f, 4.0f, new Color(0.8f, 0.9f, 1f)));
        stars.distantStars.Add(Star("Betelgeuse", 88.79f, 7.41f, 2.5f, new Color(1f, 0.6f, 0.4f)));
        stars.distantStars.Add(Star("Vega", 279.23f, 38.78f, 3.0f, new Color(0.85f, 0.9f, 1f)));

        NearCelestialBodies bodies = sky.AddComponent<NearCelestialBodies>();
        // The Sun is additionally set to emit light, light the atmosphere and have brightness 10.
        // Predefined gives each body an 8x8 texture named after it.
        PredefinedCelestialBodies sun = Predefined("Sun", PredefinedCelestialBodies.PredefinedCelestialBody.Sun, 149600000f, 5f, new Color(1f, 0.95f, 0.85f));
        sun.emitsLight = true;
        sun.lightsAtmosphere = true;
        sun.brightness = 10f;
        PredefinedCelestialBodies moon = Predefined("Moon", PredefinedCelestialBodies.PredefinedCelestialBody.Moon, 384400f, 5f, new Color(0.05f, 0.05f, 0.05f));
        FixedCelestialBody planet = new GameObject("Planet").AddComponent<FixedCelestialBody>();
        // The planet stays at fixed ecliptic coordinates (90, 0), not on a predefined body's path.
        planet.celestialCoordinates = new CelestialCoordinates(90f, 0f, CelestialCoordinates.CoordinateSystem.Ecliptic);
        planet.distance = 628000000f;
        planet.surfaceColor = new Color(0.3f, 0.25f, 0.2f);
        planet.texture = new Texture2D(8, 8) { name = "PlanetTexture" };
        // The bodies are listed in the order Sun, Moon, planet.
        bodies.nearCelestialBodies.AddRange(new NearCelestialBody[] { sun, moon, planet });

        Atmosphere atmosphere = sky.AddComponent<Atmosphere>();

        AutomaticSceneLighting lighting = sun.gameObject.AddComponent<AutomaticSceneLighting>();
        // Colour keys sit at 0, 0.05 and 0.4. With the Gradient shown, an input of 0.2 blends
        // orange toward white by (0.2 - 0.05) / 0.35 = 0.43, giving about (1, 0.77, 0.60). Any
        // input at or past 0.4 gives white, and alpha stays 1 throughout.
        lighting.lightGradient.SetKeys(
            new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(new Color(1f, 0.6f, 0.3f), 0.05f), new GradientColorKey(Color.white, 0.4f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        // The Light is looked up on the Sun's object after AutomaticSceneLighting has been added,
        // and is made directional before any frame runs.
        Light sunLight = sun.GetComponent<Light>();
        sunLight.type = LightType.Directional;

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        AtmosphericPerspective perspective = cameraObject.AddComponent<AtmosphericPerspective>();
        perspective.atmosphere = atmosphere;
        perspective.lightSource = sun;

        // Clouds come last among the objects, once the Sun light and SkyRenderer's time and
        // location are set, because Build places the back cloud from them.
        GameObject[] clouds = SkyClouds.Build(sky, sunLight);

        // Four frames run before anything is printed.
        for (int frame = 0; frame < 4; frame++)
            Host.Frame();

        UniversalTime time = skyRenderer.localTime;
        // The offset uses the format +0;-0, so 2 prints +2, -5 prints -5 and 0 prints +0.
        Console.WriteLine("Sky at " + time.InternalDate.ToString("yyyy-MM-dd HH:mm", Inv) + " (UTC" + timeZone.ToString("+0;-0", Inv) + "), latitude "
            + F(latitude) + ", longitude " + F(longitude) + ", Julian date " + time.JulianDays.ToString("0.0000", Inv));
        PrintBody(sun, skyRenderer);
        PrintBody(moon, skyRenderer);
        PrintBody(planet, skyRenderer);
        Color c = sunLight.color;
        Console.WriteLine("Light: " + sunLight.type + ", direction " + sunLight.transform.forward + ", colour (" + F(c.r) + ", " + F(c.g) + ", " + F(c.b) + ")");
        foreach (DistantStar star in stars.distantStars)
            Console.WriteLine("Star " + star.name + ": azimuth " + F(star.horizontalCoordinates.Azimuth) + ", elevation " + F(star.horizontalCoordinates.Elevation));
        // Host.Draws here holds what the four frames left.
        Console.WriteLine("Draws (frame " + Time.frameCount + "):");
        foreach (DrawCall draw in Host.Draws)
            Console.WriteLine("  " + draw);

        SkyClouds.Print(clouds);

        if (editor)
        {
            // Each Repaint of the scene view clears Host.Draws, calls the scene GUI delegates with
            // the view's own camera, and then calls the selected object's OnDrawGizmosSelected.
            SceneView sceneView = new SceneView();
            // Selecting the front cloud adds its OnDrawGizmosSelected draws to the repaint.
            Selection.activeGameObject = clouds[0];
            sceneView.Repaint();
            Console.WriteLine("Scene view repaint, " + clouds[0].name + " selected:");
            foreach (DrawCall draw in Host.Draws)
                Console.WriteLine("  " + draw);
            // The second repaint counts only the DrawMesh entries, showing how many sky draws
            // remain with renderInEditor off.
            skyRenderer.renderInEditor = false;
            sceneView.Repaint();
            Console.WriteLine("Scene view repaint with renderInEditor off: " + Host.Draws.FindAll(draw => draw.kind == "DrawMesh").Count + " sky draws");
        }
        return 0;
    }

    static CelestialCoordinates Equatorial(float rightAscension, float declination)
    {
        return new CelestialCoordinates(rightAscension, declination, CelestialCoordinates.CoordinateSystem.Equatorial);
    }

    static DistantStar Star(string name, float rightAscension, float declination, float brightness, Color color)
    {
        return new DistantStar { name = name, brightness = brightness, size = 1f, emissiveColor = color, celestialCoordinates = Equatorial(rightAscension, declination) };
    }

    static PredefinedCelestialBodies Predefined(string name, PredefinedCelestialBodies.PredefinedCelestialBody which, float distance, float size, Color surface)
    {
        PredefinedCelestialBodies body = new GameObject(name).AddComponent<PredefinedCelestialBodies>();
        body.celestialBody = which;
        body.distance = distance;
        body.size = size;
        body.surfaceColor = surface;
        body.texture = new Texture2D(8, 8) { name = name + "Texture" };
        return body;
    }

    static void PrintBody(NearCelestialBody body, SkyRenderer skyRenderer)
    {
        // The position is computed at print time from the body's celestial coordinates and the
        // renderer's time and location, not read from the frames.
        HorizontalCoordinates h = body.celestialCoordinates.GetHorizontalCoordinates(skyRenderer.localTime, skyRenderer.observerLocation);
        Console.WriteLine(body.gameObject.name + ": azimuth " + F(h.Azimuth) + ", elevation " + F(h.Elevation));
    }

    /// <summary>
    /// Float arguments widen to double here, and the result has two decimals in the invariant
    /// culture.
    /// </summary>
    static string F(double value)
    {
        return value.ToString("0.00", Inv);
    }
}
