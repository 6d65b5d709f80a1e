/*
 * Checks how volumetric particle clouds are shaded: clouds are built with SkyClouds.MakeCloud and
 * lit either by a directional light assigned directly or by celestial bodies registered on a sky,
 * and after Host.Frame their particles are sorted along the light's forward direction and compared
 * by grayscale brightness. The constructor calls Host.Reset before every test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CloudTests
{
    public CloudTests()
    {
        Host.Reset();
    }

    static VolumetricParticleCloud MakeCloud(GameObject parent, Vector3 center, float halfSize, bool raycastOtherClouds)
    {
        return SkyClouds.MakeCloud(parent, "Cloud", center, halfSize, raycastOtherClouds).GetComponent<VolumetricParticleCloud>();
    }

    /// <summary>The cloud's particles ordered from the one nearest the light to the farthest.</summary>
    static ParticleSystem.Particle[] ByDistanceToLight(VolumetricParticleCloud cloud, Light light)
    {
        ParticleSystem particleSystem = cloud.GetComponent<ParticleSystem>();
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
        particleSystem.GetParticles(particles);
        // Lower dot products come first: light travels along forward, so the particle farthest
        // upstream, nearest the light, leads the array.
        return particles.OrderBy(p => Vector3.Dot(p.position, light.transform.forward)).ToArray();
    }

    static Light DirectionalLight()
    {
        Light light = new GameObject("Light").AddComponent<Light>();
        light.type = LightType.Directional;
        light.transform.forward = new Vector3(0.2f, -1f, 0.3f).normalized;
        return light;
    }

    static float Brightness(ParticleSystem.Particle particle)
    {
        return ((Color)particle.color).grayscale;
    }

    /// <summary>
    /// Registers the body in the sky's NearCelestialBodies list, so the sky must already carry that
    /// component; intensity is set per call so a test can make either body the brighter.
    /// </summary>
    static Light AddBody(GameObject sky, PredefinedCelestialBodies.PredefinedCelestialBody kind, float intensity)
    {
        GameObject bodyObject = new GameObject(kind.ToString());
        PredefinedCelestialBodies body = bodyObject.AddComponent<PredefinedCelestialBodies>();
        body.celestialBody = kind;
        Light light = bodyObject.AddComponent<Light>();
        light.type = LightType.Directional;
        light.intensity = intensity;
        bodyObject.AddComponent<AutomaticSceneLighting>();
        sky.GetComponent<NearCelestialBodies>().nearCelestialBodies.Add(body);
        return light;
    }

    static GameObject MakeSky()
    {
        GameObject sky = new GameObject("Sky");
        SkyRenderer skyRenderer = sky.AddComponent<SkyRenderer>();
        // Fixed local time and observer place keep the sky's state the same on every run.
        skyRenderer.localTime = new UniversalTime(new DateTime(2026, 6, 21, 12, 0, 0).Ticks);
        skyRenderer.observerLocation.latitude = 48.14f;
        skyRenderer.observerLocation.longitude = 11.58f;
        skyRenderer.observerLocation.timeZone = 1;
        sky.AddComponent<CloudController>();
        return sky;
    }

    [Fact]
    public void S11_CloudIsLitByTheBrightestBodyAndKeepsItsAlpha()
    {
        GameObject sky = MakeSky();
        Light sun = AddBody(sky, PredefinedCelestialBodies.PredefinedCelestialBody.Sun, 1f);
        AddBody(sky, PredefinedCelestialBodies.PredefinedCelestialBody.Moon, 0.2f);
        VolumetricParticleCloud cloud = MakeCloud(sky, Vector3.zero, 1f, false);
        Host.Frame();
        // Nothing is lit after the first frame; by the fourth the sun, at intensity 1 against the
        // moon's 0.2, is chosen, the side facing it is brighter by over 0.2 and every particle
        // keeps alpha 128.
        Assert.Null(cloud.illuminatingLight);
        for (int i = 0; i < 3; i++)
            Host.Frame();

        Assert.Same(sun, cloud.illuminatingLight);
        ParticleSystem.Particle[] particles = ByDistanceToLight(cloud, sun);
        Assert.True(Brightness(particles[0]) > Brightness(particles[particles.Length - 1]) + 0.2f);
        Assert.All(particles, p => Assert.Equal(128, p.color.a));
    }

    [Fact]
    public void CloudAwayFromTheOrigin_ShadesItsFarSide()
    {
        Light light = DirectionalLight();
        // Centring the cloud at x = 10 checks that near and far sides are judged around the cloud,
        // not the world origin.
        VolumetricParticleCloud cloud = MakeCloud(new GameObject("Clouds"), new Vector3(10f, 0f, 0f), 1f, false);
        cloud.illuminatingLight = light;
        Host.Frame();

        ParticleSystem.Particle[] particles = ByDistanceToLight(cloud, light);
        Assert.True(Brightness(particles[0]) > Brightness(particles[particles.Length - 1]) + 0.2f);
    }

    [Fact]
    public void FlatCloudIsLitAcrossItsLayer()
    {
        Light light = DirectionalLight();
        VolumetricParticleCloud cloud = MakeCloud(new GameObject("Clouds"), Vector3.zero, 1f, false);
        cloud.illuminatingLight = light;
        ParticleSystem particleSystem = cloud.GetComponent<ParticleSystem>();
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
        particleSystem.GetParticles(particles);
        // Scaling y by 0 flattens the particles into one horizontal layer; written back with
        // SetParticles before the frame, every particle must still be brighter than 0.2.
        for (int i = 0; i < particles.Length; i++)
            particles[i].position = Vector3.Scale(particles[i].position, new Vector3(1f, 0f, 1f));
        particleSystem.SetParticles(particles, particles.Length);
        Host.Frame();

        Assert.All(ByDistanceToLight(cloud, light), p => Assert.True(Brightness(p) > 0.2f));
    }

    [Fact]
    public void BrighterLightWinsWhereverItsBodyIsListed()
    {
        GameObject sky = MakeSky();
        // Here the moon is the brighter light although the sun is registered first, so the choice
        // must not follow list order.
        AddBody(sky, PredefinedCelestialBodies.PredefinedCelestialBody.Sun, 0.2f);
        Light moon = AddBody(sky, PredefinedCelestialBodies.PredefinedCelestialBody.Moon, 1f);
        VolumetricParticleCloud cloud = MakeCloud(sky, Vector3.zero, 1f, false);
        Host.Frame();
        Host.Frame();

        Assert.Same(moon, cloud.illuminatingLight);
    }

    [Theory]
    [InlineData(true, 0f)]
    [InlineData(true, 20f)]
    [InlineData(false, 0f)]
    public void CloudBehindAnotherIsDarkenedOnlyWithRaycastOtherClouds(bool raycastOtherClouds, float lightX)
    {
        Light light = DirectionalLight();
        light.transform.position = new Vector3(lightX, 0f, 0f);
        GameObject clouds = new GameObject("Clouds");
        VolumetricParticleCloud front = MakeCloud(clouds, Vector3.zero, 1f, false);
        // The back cloud sits 6 units downstream of the front one along the light's direction. Its
        // nearest particle is measured with the front cloud inactive, then active; with
        // raycastOtherClouds it must darken by over 0.2, also with the light moved 20 units along
        // x, otherwise the value must be exactly equal.
        VolumetricParticleCloud back = MakeCloud(clouds, light.transform.forward * 6f, 0.5f, raycastOtherClouds);
        front.illuminatingLight = light;
        back.illuminatingLight = light;
        front.gameObject.SetActive(false);
        Host.Frame();
        float alone = Brightness(ByDistanceToLight(back, light)[0]);
        front.gameObject.SetActive(true);
        Host.Frame();
        float shaded = Brightness(ByDistanceToLight(back, light)[0]);

        if (raycastOtherClouds)
            Assert.True(shaded < alone - 0.2f);
        else
            Assert.Equal(alone, shaded);
    }
}
