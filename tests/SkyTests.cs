/*
 * Exercises the sky library against the Host harness: UniversalTime arithmetic, coordinate
 * conversions seen from Munich, and what SkyRenderer and its components draw in one Host.Frame().
 * Most tests build a scene with the Sky() helper, which also sets the cam field. They attach
 * bodies and components through the other helpers, then read the recorded draws in Host.Draws by
 * shader name, mesh, camera, matrix or material properties. xUnit makes a new instance per test
 * and the constructor calls Host.Reset() first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using Coords = CelestialCoordinates.CoordinateSystem;
using Fade = AutomaticSceneLighting.AttenuationMode;
using Mode = AutomaticSceneLighting.ColorMode;

public class SkyTests
{
    /// <summary>
    /// Observer for every sky built here; latitude 48.14 is the elevation the pole-star tests
    /// expect for Polaris.
    /// </summary>
    static readonly GeoCoordinates Munich = new GeoCoordinates { latitude = 48.14f, longitude = 11.58f, timeZone = 1 };

    /// <summary>
    /// Set by Sky(), so it is only valid after that call; draw assertions compare each draw's
    /// camera against it.
    /// </summary>
    Camera cam;

    public SkyTests()
    {
        Host.Reset();
    }

    /// <summary>
    /// Invariant culture makes the ISO-style strings parse the same under any machine locale, and
    /// the DateTime ticks go straight into UniversalTime.
    /// </summary>
    static UniversalTime At(string time)
    {
        return new UniversalTime(DateTime.Parse(time, CultureInfo.InvariantCulture).Ticks);
    }

    /// <summary>
    /// Standard scene: main camera "A" plus a SkyRenderer at a fixed noon time, seen from Munich.
    /// </summary>
    SkyRenderer Sky()
    {
        cam = Cam("A");
        SkyRenderer sky = new GameObject("Sky").AddComponent<SkyRenderer>();
        sky.localTime = At("2026-06-21T12:00");
        sky.observerLocation = Munich;
        return sky;
    }

    /// <summary>
    /// Registers the body on the sky's NearCelestialBodies list and creates that component on first
    /// use, so all bodies share one list in insertion order. emitsLight and lightsAtmosphere are
    /// always set together.
    /// </summary>
    static T Body<T>(SkyRenderer sky, string name, float distance, bool emits, Color surface) where T : NearCelestialBody
    {
        T body = new GameObject(name).AddComponent<T>();
        body.distance = distance;
        body.emitsLight = body.lightsAtmosphere = emits;
        body.surfaceColor = surface;
        NearCelestialBodies bodies = sky.GetComponent<NearCelestialBodies>() ?? sky.gameObject.AddComponent<NearCelestialBodies>();
        bodies.nearCelestialBodies.Add(body);
        return body;
    }

    /// <summary>
    /// Left on its default celestialBody, which the sun-and-moon test uses as the sun; it emits
    /// white light at distance 1000.
    /// </summary>
    static PredefinedCelestialBodies Sun(SkyRenderer sky)
    {
        return Body<PredefinedCelestialBodies>(sky, "Sun", 1000f, true, Color.white);
    }

    /// <summary>
    /// A gradient from black at 0 to white at 1 makes the light's grayscale equal to the gradient
    /// position, which the colour-mode test reads back as a number.
    /// </summary>
    static AutomaticSceneLighting Lit(SkyRenderer sky, PredefinedCelestialBodies sun)
    {
        AutomaticSceneLighting lighting = sun.gameObject.AddComponent<AutomaticSceneLighting>();
        lighting.lightGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
        sky.gameObject.AddComponent<Atmosphere>();
        return lighting;
    }

    /// <summary>
    /// Every camera gets the same tag, so cameras differ only by name and renderingPath in the
    /// camera-mode test.
    /// </summary>
    static Camera Cam(string name)
    {
        GameObject go = new GameObject(name);
        go.tag = "MainCamera";
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// Drops the shared shader prefix so draw orders compare as short names.
    /// </summary>
    static string[] Shaders()
    {
        return Host.Draws.Select(d => d.shaderName.Replace("RealisticSky/", "")).ToArray();
    }

    /// <summary>
    /// Vectors count as equal within a distance of 0.001, and the failure message shows the actual
    /// value.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.001f, actual.ToString());
    }

    [Fact]
    public void SkyTime_GivesJulianDateDayFractionAndParts()
    {
        UniversalTime time = At("2000-01-01T18:30");
        // Setting Day moves the 1st at 18:30 to the 31st at 18:30.
        time.Day = 31;

        // The year starts at JD 2451544.5; adding 30 days and 18.5/24 = 0.7708 gives 2451575.2708.
        Assert.Equal(2451575.2708, time.JulianDays, 4);
        Assert.Equal(18.5, time.HoursPastMidnight, 6);
        Assert.Equal(18.5 / 24, time.NormalizedTimePastMidnight, 6);
        Assert.True(UniversalTime.IsLeapYear(time.Year));
    }

    /// <summary>
    /// Out-of-range months and days roll into the neighbouring month or year. A year change moves
    /// 29 February to the 28th, and results beyond DateTime's range clamp to its MinValue or
    /// MaxValue.
    /// </summary>
    [Theory]
    [InlineData("2025-12-15T10:00", "Month", 13, "2026-01-15T10:00")]
    [InlineData("2025-03-01T10:00", "Day", 0, "2025-02-28T10:00")]
    [InlineData("2024-02-29T10:00", "Year", 2025, "2025-02-28T10:00")]
    [InlineData("9999-06-01T00:00", "Year", 10000, "max")]
    [InlineData("0001-06-01T00:00", "Month", -1, "min")]
    [InlineData("9999-12-31T00:00", "Day", 32, "max")]
    public void SettingADatePart_RollsOverOrClamps(string start, string part, int value, string expected)
    {
        UniversalTime time = At(start);

        // Reflection lets one theory drive the Year, Month and Day setters by name.
        typeof(UniversalTime).GetProperty(part).SetValue(time, value);

        // The words max and min select DateTime's extreme ticks; any other string is parsed as a
        // time.
        long ticks = expected == "max" ? DateTime.MaxValue.Ticks : expected == "min" ? DateTime.MinValue.Ticks : At(expected).Ticks;
        Assert.Equal(ticks, time.Ticks);
    }

    /// <summary>
    /// Reading HasChanged reports the flag and clears it, so a second read is false. Adding zero
    /// ticks leaves it clear, while setting Minute raises it again.
    /// </summary>
    [Fact]
    public void HasChanged_TellsOfAChangeOnce()
    {
        UniversalTime time = At("2025-01-01T00:00");
        time.Ticks += 1;

        Assert.True(time.HasChanged);
        Assert.False(time.HasChanged);
        time.AddTicks(0);
        Assert.False(time.HasChanged);
        time.Minute = 5;
        Assert.True(time.HasChanged);
    }

    /// <summary>
    /// 2000 divides by 400, 1900 only by 100, 2024 by 4 and 2023 by none, so each branch of the
    /// rule is hit.
    /// </summary>
    [Theory]
    [InlineData(2000, true)]
    [InlineData(1900, false)]
    [InlineData(2024, true)]
    [InlineData(2023, false)]
    public void IsLeapYear_ChecksFourHundredsThenHundredsThenFours(int year, bool leap)
    {
        Assert.Equal(leap, UniversalTime.IsLeapYear(year));
    }

    [Fact]
    public void SkyCoordinates_PutThePoleStarAtTheLatitude()
    {
        // Polaris sits under a degree from the celestial pole, so its elevation should be within
        // about a degree of the 48.14 latitude, with azimuth near 0.
        CelestialCoordinates polaris = new CelestialCoordinates(37.95f, 89.26f, Coords.Equatorial);

        UniversalTime midnight = At("2026-06-21T00:00");
        HorizontalCoordinates h = polaris.GetHorizontalCoordinates(midnight, Munich);
        HorizontalCoordinates passed = new HorizontalCoordinates(10f, 20f).GetHorizontalCoordinates(midnight, Munich);

        Assert.InRange(h.Elevation, 47.3f, 49f);
        // A cosine near 1 accepts azimuths just above 0 as well as just below 360.
        Assert.True(Math.Cos(h.Azimuth * Math.PI / 180) > 0.999);
        // The rotation turns forward onto the star, so its y component is the sine of the
        // elevation.
        Assert.Equal(Mathf.Sin(h.Elevation * Mathf.Deg2Rad), (polaris.GetRotation(Munich, midnight) * Vector3.forward).y, 3);
        // Horizontal coordinates are already local, so converting them returns azimuth and
        // elevation unchanged.
        Assert.Equal((10f, 20f), (passed.Azimuth, passed.Elevation));
    }

    [Fact]
    public void SkyCoordinates_CountSiderealTimeFromJ2000()
    {
        HorizontalCoordinates sirius = new CelestialCoordinates(101.29f, -16.72f, Coords.Equatorial).GetHorizontalCoordinates(At("2026-06-21T12:00"), Munich);

        Assert.InRange(sirius.Azimuth, 163.9f, 164.6f);
        Assert.InRange(sirius.Elevation, 23.5f, 24f);
    }

    /// <summary>
    /// At ecliptic longitude 90 and latitude 0, the ecliptic reaches its greatest declination, the
    /// obliquity of 23.44, at right ascension 90. Both points must therefore land on the same spot.
    /// </summary>
    [Fact]
    public void EclipticCoordinates_UseTheEarthsObliquity()
    {
        UniversalTime time = At("2026-06-21T12:00");

        HorizontalCoordinates ecliptic = new CelestialCoordinates(90f, 0f, Coords.Ecliptic).GetHorizontalCoordinates(time, Munich);
        HorizontalCoordinates equatorial = new CelestialCoordinates(90f, 23.44f, Coords.Equatorial).GetHorizontalCoordinates(time, Munich);

        Assert.Equal(equatorial.Elevation, ecliptic.Elevation, 2);
        Assert.Equal(equatorial.Azimuth, ecliptic.Azimuth, 2);
    }

    /// <summary>
    /// The full moon case expects sun and moon 170 to 180 degrees apart, and the new moon case 0 to
    /// 10 degrees.
    /// </summary>
    [Theory]
    [InlineData("2024-01-25T18:54", 170, 180)]
    [InlineData("2024-01-11T12:57", 0, 10)]
    public void SunAndMoon_FollowTimeAndPlace(string fullOrNewMoon, double minAngle, double maxAngle)
    {
        PredefinedCelestialBodies sun = new GameObject("Sun").AddComponent<PredefinedCelestialBodies>();
        PredefinedCelestialBodies moon = new GameObject("Moon").AddComponent<PredefinedCelestialBodies>();
        moon.celestialBody = PredefinedCelestialBodies.PredefinedCelestialBody.Moon;
        UniversalTime phase = At(fullOrNewMoon);

        sun.UpdatePosition(At("2026-06-21T12:15"), Munich);
        // Near noon the sun should stand near azimuth 180 at about 90 - 48.14 + 23.44 = 65.3
        // degrees of elevation.
        Assert.InRange(sun.celestialCoordinates.coordinateA, 178f, 182f);
        Assert.InRange(sun.celestialCoordinates.coordinateB, 64.5f, 66f);
        sun.UpdatePosition(At("2026-06-21T00:15"), Munich);
        // Twelve hours later it lies below the horizon by about 90 - 48.14 - 23.44 = 18.4 degrees.
        Assert.InRange(sun.celestialCoordinates.coordinateB, -19f, -17.5f);

        sun.UpdatePosition(phase, Munich);
        moon.UpdatePosition(phase, Munich);
        Vector3 toSun = sun.celestialCoordinates.GetRotation(Munich, phase) * Vector3.forward;
        Vector3 toMoon = moon.celestialCoordinates.GetRotation(Munich, phase) * Vector3.forward;
        // Angle between the two unit directions in degrees, from the arccosine of their dot
        // product.
        Assert.InRange(Math.Acos(Vector3.Dot(toSun, toMoon)) * 180 / Math.PI, minAngle, maxAngle);
    }

    /// <summary>
    /// One frame draws the background sphere first, then each component's shaders in queue order,
    /// then a cube with the ZReset shader last, all for camera A.
    /// </summary>
    [Fact]
    public void SkyRenderer_DrawsBackgroundComponentsByQueueThenZReset()
    {
        SkyRenderer sky = Sky();
        Sun(sky);
        Atmosphere atmosphere = sky.gameObject.AddComponent<Atmosphere>();
        DistantStars stars = sky.gameObject.AddComponent<DistantStars>();
        stars.distantStars.Add(new DistantStar { size = 1f });
        DistantStarMap map = sky.gameObject.AddComponent<DistantStarMap>();
        // Both reference positions are the same default coordinates, yet the map is still drawn.
        map.celestialPositionObject1 = map.celestialPositionObject2 = new CelestialCoordinates();

        Host.Frame();
        Assert.Equal(new[] { "SkyBackground", "AdditiveSkyTexture", "DistantStar", "CelestialBodyBlackBase", "CelestialBody", "Atmosphere", "ZReset" }, Shaders());
        Assert.Equal(new[] { "Sphere", "Cube" }, new[] { Host.Draws[0].mesh.name, Host.Draws.Last().mesh.name });
        Assert.All(Host.Draws, d => Assert.Same(cam, d.camera));
        Assert.Same(atmosphere, sky.GetSkyComponent<Atmosphere>());

        // A disabled component is neither drawn nor returned by GetSkyComponent.
        stars.enabled = false;
        Host.Frame();
        Assert.DoesNotContain("DistantStar", Shaders());
        Assert.Null(sky.GetSkyComponent<DistantStars>());
    }

    /// <summary>
    /// Camera A is unlisted and forward-rendered, while B is listed and deferred. The expected
    /// strings also fix draw order, so IncludeListed draws the listed camera before the rest.
    /// </summary>
    [Theory]
    [InlineData(SkyRenderer.CameraMode.All, "A B")]
    [InlineData(SkyRenderer.CameraMode.OnlyListed, "B")]
    [InlineData(SkyRenderer.CameraMode.IncludeListed, "B A")]
    [InlineData(SkyRenderer.CameraMode.IgnoreListed, "A")]
    [InlineData(SkyRenderer.CameraMode.OnlyForwardRendering, "A")]
    public void CameraMode_PicksTheCamerasToDrawFor(SkyRenderer.CameraMode mode, string expected)
    {
        SkyRenderer sky = Sky();
        Camera listed = Cam("B");
        listed.renderingPath = RenderingPath.DeferredLighting;
        sky.cameraList = new[] { listed }.ToList();
        sky.cameraMode = mode;

        Host.Frame();

        Assert.Equal(expected, string.Join(" ", Host.Draws.Where(d => d.shaderName == "RealisticSky/SkyBackground").Select(d => d.camera.gameObject.name)));
    }

    /// <summary>
    /// In the editor while not playing, a frame still moves the sun into horizontal coordinates but
    /// records no draws.
    /// </summary>
    [Fact]
    public void SkyRenderer_InEditMode_UpdatesButDrawsNothing()
    {
        SkyRenderer sky = Sky();
        PredefinedCelestialBodies sun = Sun(sky);
        Application.isEditor = true;
        Application.isPlaying = false;

        Host.Frame();

        Assert.Empty(Host.Draws);
        Assert.Equal(Coords.Horizontal, sun.celestialCoordinates.coordinateSystem);
    }

    /// <summary>
    /// Bodies draw from farthest to nearest: Far at 5000, the sun at 1000, Near at 10; the null
    /// list entry is skipped. Each gets a base pass and a glow pass, and the non-emitting ones also
    /// get a lit pass from the sun.
    /// </summary>
    [Fact]
    public void NearBodies_DrawFarFirstWithBaseEmissiveAndLitPasses()
    {
        SkyRenderer sky = Sky();
        Body<FixedCelestialBody>(sky, "Far", 5000f, false, Color.white * 0.2f);
        PredefinedCelestialBodies sun = Sun(sky);
        sun.emissiveBrightness = 3f;
        Body<FixedCelestialBody>(sky, "Near", 10f, false, Color.white * 0.5f);
        sky.GetComponent<NearCelestialBodies>().nearCelestialBodies.Add(null);

        Host.Frame();

        // A pass is base when its shader ends in Base, and lit when _LightColor is white times the
        // sun's emissiveBrightness of 3. Otherwise it is glow plus ten times the red of
        // _EmissiveColor, so Far's 0.2 surface gives glow2 and Near's 0.5 gives glow5.
        string[] passes = Host.Draws.Where(d => d.shaderName.Contains("CelestialBody")).Select(d => d.shaderName.EndsWith("Base") ? "base"
            : d.properties.GetColor("_LightColor") == Color.white * 3f ? "lit" : "glow" + (int)(d.properties.GetColor("_EmissiveColor").r * 10)).ToArray();
        Assert.Equal(new[] { "base", "glow2", "lit", "base", "glow10", "base", "glow5", "lit" }, passes);
        Assert.Equal(Coords.Horizontal, sun.celestialCoordinates.coordinateSystem);
    }

    /// <summary>
    /// Only bodies that light the atmosphere get a dome. Dark is skipped, and the two domes carry
    /// white for the sun and red for Second.
    /// </summary>
    [Fact]
    public void Atmosphere_DrawsADomePerLightingBodyAndScattersBlue()
    {
        SkyRenderer sky = Sky();
        PredefinedCelestialBodies sun = Sun(sky);
        Body<FixedCelestialBody>(sky, "Second", 10f, true, Color.black).emissiveLightColor = Color.red;
        Body<FixedCelestialBody>(sky, "Dark", 5f, false, Color.black);
        Atmosphere atmosphere = sky.gameObject.AddComponent<Atmosphere>();

        Host.Frame();

        DrawCall[] domes = Host.Draws.Where(d => d.shaderName == "RealisticSky/Atmosphere").ToArray();
        Assert.Equal(new[] { Color.white, Color.red }, domes.Select(d => d.properties.GetColor("_LightColor")));
        // The dome is scaled to 1.9 times the camera's far clip plane.
        Assert.Equal(cam.farClipPlane * 1.9f, domes[0].matrix[0, 0], 1);
        Color overhead = atmosphere.GetLightColor(sky, sun, Vector3.up, cam);
        // Overhead scattering ranks blue above green above red.
        Assert.True(overhead.b > overhead.g && overhead.g > overhead.r);
        Assert.Equal(1f, atmosphere.GetNormalizedLightColor(sky, sun, Vector3.up, cam).grayscale, 4);
    }

    /// <summary>
    /// The per-pixel and gamma flags add PerPixel and Gamma to the shader name. The custom mesh
    /// replaces the sphere only when useCustomSkyDome is set, even though customSkyDome is assigned
    /// in every case.
    /// </summary>
    [Theory]
    [InlineData(false, false, false, "Atmosphere", "Sphere")]
    [InlineData(true, false, false, "AtmospherePerPixel", "Sphere")]
    [InlineData(false, true, true, "AtmosphereGamma", "Dome")]
    [InlineData(true, true, false, "AtmospherePerPixelGamma", "Sphere")]
    public void Atmosphere_PicksItsMaterialAndDome(bool perPixel, bool gamma, bool customDome, string shader, string mesh)
    {
        SkyRenderer sky = Sky();
        Sun(sky);
        Atmosphere atmosphere = sky.gameObject.AddComponent<Atmosphere>();
        atmosphere.renderPerPixel = perPixel;
        atmosphere.useGammaSpace = gamma;
        atmosphere.useCustomSkyDome = customDome;
        atmosphere.customSkyDome = new Mesh { name = "Dome" };

        Host.Frame();

        DrawCall dome = Host.Draws.Single(d => d.shaderName.StartsWith("RealisticSky/Atmosphere"));
        Assert.Equal("RealisticSky/" + shader, dome.shaderName);
        Assert.Equal(mesh, dome.mesh.name);
    }

    [Fact]
    public void SceneLight_PointsAwayFromTheSunAndDarkensAtNight()
    {
        SkyRenderer sky = Sky();
        PredefinedCelestialBodies sun = Sun(sky);
        AutomaticSceneLighting lighting = Lit(sky, sun);

        Host.Frame();
        // A dot product of -1 means the light points exactly away from the sun's direction.
        Assert.Equal(-1f, Vector3.Dot(lighting.transform.forward, sun.GetRotation(sky) * Vector3.forward), 4);
        Assert.True(sun.GetComponent<Light>().color.grayscale > 0.5f);

        // At midnight the sun is below the horizon, in summer as in winter, and the light colour
        // drops to black.
        sky.localTime = At("2026-06-21T00:00");
        Host.Frame();
        Assert.Equal(0f, sun.GetComponent<Light>().color.grayscale);

        sky.localTime = At("2026-12-21T00:00");
        Host.Frame();
        Assert.Equal(0f, sun.GetComponent<Light>().color.grayscale);
    }

    /// <summary>
    /// With the black-to-white gradient, grayscale reads out the chosen value: ByTimeOfDay at noon
    /// gives 12/24 = 0.5, and ByElevation and ByGradient give elevation/90. Unattenuated
    /// ByScattering gives 1, and ByElevation attenuation gives the sine of the elevation.
    /// </summary>
    [Theory]
    [InlineData(Mode.ByTimeOfDay, Fade.DontAttenuate, "half")]
    [InlineData(Mode.ByElevation, Fade.DontAttenuate, "elevation")]
    [InlineData(Mode.ByScattering, Fade.DontAttenuate, "one")]
    [InlineData(Mode.ByScattering, Fade.ByGradient, "elevation")]
    [InlineData(Mode.ByScattering, Fade.ByElevation, "sine")]
    public void SceneLight_ColourFollowsTheModes(Mode colorMode, Fade attenuation, string expected)
    {
        SkyRenderer sky = Sky();
        PredefinedCelestialBodies sun = Sun(sky);
        AutomaticSceneLighting lighting = Lit(sky, sun);
        lighting.colorMode = colorMode;
        lighting.attenuationMode = attenuation;

        Host.Frame();

        // coordinateB is the elevation once the frame has put the sun into horizontal coordinates.
        float elevation = sun.celestialCoordinates.coordinateB;
        float grey = expected == "half" ? 0.5f : expected == "elevation" ? elevation / 90f : expected == "one" ? 1f : Mathf.Sin(elevation * Mathf.Deg2Rad);
        Assert.Equal(grey, sun.GetComponent<Light>().color.grayscale, 3);
    }

    /// <summary>
    /// The effect ends with a four-vertex GL.QUADS draw using the gamma or linear shader. It passes
    /// the camera position and sun direction to the material and turns on the camera's depth
    /// texture.
    /// </summary>
    [Theory]
    [InlineData(false, "AtmosphericPerspectivePP")]
    [InlineData(true, "AtmosphericPerspectivePPGamma")]
    public void AtmosphericPerspective_SetsItsMaterialAndDrawsTheQuad(bool gamma, string shader)
    {
        SkyRenderer sky = Sky();
        PredefinedCelestialBodies sun = Sun(sky);
        // A non-zero camera position lets _CameraWS be checked.
        cam.transform.position = new Vector3(1, 2, 3);
        AtmosphericPerspective effect = cam.gameObject.AddComponent<AtmosphericPerspective>();
        effect.atmosphere = sky.gameObject.AddComponent<Atmosphere>();
        effect.lightSource = sun;
        effect.useGammaSpace = gamma;

        Host.Frame();

        DrawCall quad = Host.Draws.Last();
        Assert.Equal(("GL.QUADS", "RealisticSky/" + shader, 4), (quad.kind, quad.shaderName, quad.vertices.Length));
        Assert.Equal((Vector4)cam.transform.position, quad.material.GetVector("_CameraWS"));
        Assert.Equal((Vector4)(sun.GetRotation(sky) * Vector3.forward), quad.material.GetVector("_LightDir"));
        Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
    }

    /// <summary>
    /// With either the atmosphere or the light source missing, the frame falls back to a Blit,
    /// prints a warning starting with "Please assign", and disables the effect.
    /// </summary>
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AtmosphericPerspective_WithoutAtmosphereOrLight_WarnsAndTurnsOff(bool withAtmosphere, bool withLight)
    {
        SkyRenderer sky = Sky();
        AtmosphericPerspective effect = cam.gameObject.AddComponent<AtmosphericPerspective>();
        effect.lightSource = withLight ? Sun(sky) : null;
        effect.atmosphere = withAtmosphere ? sky.gameObject.AddComponent<Atmosphere>() : null;
        // Console output is captured only for the frame and restored right after, so later output
        // goes to the real console.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Host.Frame();
        Console.SetOut(console);

        Assert.Equal("Blit", Host.Draws.Last().kind);
        Assert.StartsWith("Warning: Please assign", output.ToString());
        Assert.False(effect.enabled);
    }

    /// <summary>
    /// The frame updates the star's horizontal position and translates its draw matrix along the
    /// star's direction. Brightness and emissive colour go to _Intensity and _LightColor.
    /// </summary>
    [Fact]
    public void DistantStars_AreUpdatedAndDrawnWithColourAndBrightness()
    {
        SkyRenderer sky = Sky();
        DistantStars stars = sky.gameObject.AddComponent<DistantStars>();
        DistantStar polaris = new DistantStar { brightness = 2f, size = 1f, emissiveColor = Color.red, celestialCoordinates = new CelestialCoordinates(37.95f, 89.26f, Coords.Equatorial) };
        stars.distantStars.Add(polaris);

        Host.Frame();

        DrawCall draw = Host.Draws.Single(d => d.shaderName == "RealisticSky/DistantStar");
        Assert.InRange(polaris.horizontalCoordinates.Elevation, 47.3f, 49f);
        // Only the direction of the matrix origin is compared, not its distance.
        Near(polaris.GetRotation() * Vector3.forward, draw.matrix.MultiplyPoint(Vector3.zero).normalized);
        Assert.Equal((Color.red, 2f), (draw.properties.GetColor("_LightColor"), draw.properties.GetFloat("_Intensity")));
    }

    /// <summary>
    /// Two texture points are tied to sky positions 45 degrees up at azimuth 0 and on the horizon
    /// at azimuth 90. The resulting matrix turns forward 45 degrees upward and leaves right
    /// unchanged, both scaled by the far clip plane.
    /// </summary>
    [Fact]
    public void DistantStarMap_TurnsTheReferencePixelsOntoTheirSkyPositions()
    {
        SkyRenderer sky = Sky();
        DistantStarMap map = sky.gameObject.AddComponent<DistantStarMap>();
        map.texture = new Texture2D(8, 4);
        map.brightness = 0.5f;
        map.pixelPositionObject1 = new Vector2(0.3f, 0.5f);
        map.pixelPositionObject2 = new Vector2(0.55f, 0.5f);
        map.celestialPositionObject1 = new HorizontalCoordinates(0f, 45f);
        map.celestialPositionObject2 = new HorizontalCoordinates(90f, 0f);

        Host.Frame();

        DrawCall draw = Host.Draws.Single(d => d.shaderName == "RealisticSky/AdditiveSkyTexture");
        Near(new Vector3(0f, 0.7071f, 0.7071f), draw.matrix.MultiplyVector(Vector3.forward) / cam.farClipPlane);
        Near(Vector3.right, draw.matrix.MultiplyVector(Vector3.right) / cam.farClipPlane);
        // Brightness 0.5 scales white into the material colour, and the texture object is used as
        // is.
        Assert.Equal(Color.white * 0.5f, draw.material.color);
        Assert.Same(map.texture, draw.material.mainTexture);
    }

    /// <summary>
    /// InstantMaterial is looked up by name in the library assembly. With this shader name,
    /// GetMaterial throws a NullReferenceException, which reflection wraps in a
    /// TargetInvocationException.
    /// </summary>
    [Fact]
    public void InstantMaterial_WithAShaderNotShipped_Fails()
    {
        Type type = typeof(SkyRenderer).Assembly.GetType("InstantMaterial");
        object instant = Activator.CreateInstance(type, new object[] { "RealisticSky/NotShipped" });

        TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => type.GetMethod("GetMaterial").Invoke(instant, null));
        Assert.IsType<NullReferenceException>(e.InnerException);
    }
}
