/*
 * Each frame, finds the brightest Light among the NearCelestialBodies and hands it to every
 * VolumetricParticleCloud under this object, so all clouds share one illuminating light.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NearCelestialBodies))]
public class CloudController : SkyComponent
{
    VolumetricParticleCloud[] clouds;
    NearCelestialBodies celestialBodiesController;

    /// <summary>
    /// SkyRenderer sorts components by ascending Queue, so this one comes after any component with
    /// a lower Queue.
    /// </summary>
    public override int Queue{ get { return 10000; } }

    void Start()
    {
        celestialBodiesController = GetComponent<NearCelestialBodies>();
    }

    void Update()
    {
        // The child list is refreshed on even frames only; odd frames reuse the last array, which
        // is still null if the first frame was odd.
        if(Time.frameCount % 2 == 0)
            clouds = GetComponentsInChildren<VolumetricParticleCloud>();
        if (clouds == null)
            return;
        Light illuminatingLight = null;

        foreach (NearCelestialBody body in celestialBodiesController.NearCelestialBodiesInternal)
        {
            Light lightComp = body.GetComponent<Light>();
            if (lightComp == null)
                continue;
            if (illuminatingLight != null)
            {
                // Brightness is grayscale color times intensity, and a tie keeps the earlier
                // body's light.
                if (illuminatingLight.color.grayscale * illuminatingLight.intensity < lightComp.color.grayscale * lightComp.intensity)
                    illuminatingLight = lightComp;
            }
            else
            {
                illuminatingLight = lightComp;
            }
        }

        if (illuminatingLight == null)
            return;
        
        foreach (VolumetricParticleCloud cloud in clouds)
        {
            cloud.illuminatingLight = illuminatingLight;
        }
    }
}
