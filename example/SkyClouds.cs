/*
 * Builds two particle clouds under the sky object and, once frames have run, prints their
 * particles' colours. Build first moves the Sun body to its place for the renderer's time and
 * location, so the back cloud can be placed along the sunlight before any frame runs. MakeCloud
 * fills a world-space particle system with a regular cube of particles and adds
 * VolumetricParticleCloud. Print reads the light reported by the front cloud and shows, for each
 * cloud, the particle nearest that light and the one farthest from it.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The sky's two clouds: CloudController beside NearCelestialBodies, a front cloud at the origin
/// and a second one behind it as seen from the Sun, which looks through the first with
/// raycastOtherClouds.
/// </summary>
public static class SkyClouds
{
    const int Side = 8;

    public static GameObject[] Build(GameObject sky, Light sun)
    {
        sky.AddComponent<CloudController>();
        SkyRenderer skyRenderer = sky.GetComponent<SkyRenderer>();
        NearCelestialBody sunBody = sun.GetComponent<NearCelestialBody>();
        // Updating here makes GetRotation current even though no frame has run yet.
        sunBody.UpdatePosition(skyRenderer.localTime, skyRenderer.observerLocation);
        Vector3 towardSun = sunBody.GetRotation(skyRenderer) * Vector3.forward;
        // The back cloud is centred 3 units from the origin, opposite towardSun, at half the size.
        // This puts the front cloud between it and the Sun.
        return new GameObject[]
        {
            MakeCloud(sky, "Front cloud", Vector3.zero, 1f, false),
            MakeCloud(sky, "Back cloud", -towardSun * 3f, 0.5f, true)
        };
    }

    /// <summary>
    /// A world-space block of Side^3 fresh particles, 2 * halfSize on each side, at half alpha.
    /// </summary>
    public static GameObject MakeCloud(GameObject sky, string name, Vector3 center, float halfSize, bool raycastOtherClouds)
    {
        GameObject cloudObject = new GameObject(name);
        // The parent is set first and the world position after it, so the cloud sits at center
        // whatever the sky's own transform is.
        cloudObject.transform.parent = sky.transform;
        cloudObject.transform.position = center;
        ParticleSystem particleSystem = cloudObject.AddComponent<ParticleSystem>();
        // World simulation space keeps particle positions in world coordinates, which is why
        // center is added to each particle below.
        particleSystem.simulationSpace = ParticleSystemSimulationSpace.World;
        for (int i = 0; i < Side * Side * Side; i++)
        {
            // Index i gives x = i % 8, y = (i / 8) % 8 and z = i / 64. For example, i = 73 is cell
            // (1, 1, 1) and i = 511 is cell (7, 7, 7).
            Vector3 cell = new Vector3(i % Side, i / Side % Side, i / (Side * Side));
            ParticleSystem.Particle particle = new ParticleSystem.Particle();
            // cell * 2/7 - 1 maps 0..7 onto -1..1, so cell 0 sits at center - halfSize and cell 7
            // at center + halfSize. Side must be at least 2.
            particle.position = center + (cell * (2f / (Side - 1)) - Vector3.one) * halfSize;
            particle.color = new Color32(255, 255, 255, 128);
            particle.startLifetime = 10f;
            particle.lifetime = 10f;
            particleSystem.Emit(particle);
        }
        VolumetricParticleCloud cloud = cloudObject.AddComponent<VolumetricParticleCloud>();
        cloud.resolution = 8;
        cloud.density = 16f;
        cloud.iterations = 16;
        cloud.raycastOtherClouds = raycastOtherClouds;
        return cloudObject;
    }

    public static void Print(GameObject[] clouds)
    {
        // The light is taken from the front cloud alone and used for both clouds.
        Light light = clouds[0].GetComponent<VolumetricParticleCloud>().illuminatingLight;
        if (light == null)
        {
            Console.WriteLine("Clouds: no light handed yet");
            return;
        }
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Clouds lit by: {0} ({1} light, intensity {2:0.###}, colour {3})",
            light.gameObject.name, light.type, light.intensity, light.color));
        // For a directional light, -forward points from the scene back toward the light.
        Vector3 towardLight = -light.transform.forward;
        foreach (GameObject cloudObject in clouds)
        {
            VolumetricParticleCloud cloud = cloudObject.GetComponent<VolumetricParticleCloud>();
            ParticleSystem particleSystem = cloudObject.GetComponent<ParticleSystem>();
            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
            particleSystem.GetParticles(particles);
            // Sorts by projection onto the direction toward the light, largest first (y is
            // compared with x). Index 0 is then the particle nearest the light and the last index
            // the farthest.
            Array.Sort(particles, (x, y) => Vector3.Dot(y.position, towardLight).CompareTo(Vector3.Dot(x.position, towardLight)));
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} (raycastOtherClouds {1}, centre {2}, {3} particles):",
                cloudObject.name, cloud.raycastOtherClouds, cloud.center, particles.Length));
            PrintParticle("nearest the light ", particles[0]);
            PrintParticle("farthest from it  ", particles[particles.Length - 1]);
        }
    }

    static void PrintParticle(string label, ParticleSystem.Particle particle)
    {
        Color32 c = particle.color;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} at {1}: colour ({2}, {3}, {4}) alpha {5}",
            label, particle.position, c.r, c.g, c.b, c.a));
    }
}
