/*
 * Drives the Light on a NearCelestialBody from the sky state. UpdateComponent aims the light along
 * the body's reversed direction, then UpdateColor picks a color from a time-of-day gradient, the
 * body's elevation, or the Atmosphere's scattered light color with optional attenuation.
 */
using UnityEngine;

[RequireComponent(typeof(NearCelestialBody))]
[RequireComponent(typeof(Light))]
public class AutomaticSceneLighting : NearCelestialBodyComponent
{
    public enum ColorMode
    {
        ByTimeOfDay,
        ByElevation,
        ByScattering
    }

    public enum AttenuationMode
    {
        DontAttenuate,
        ByGradient,
        ByElevation
    }

    public ColorMode colorMode = ColorMode.ByScattering;
    public AttenuationMode attenuationMode = AttenuationMode.ByGradient;

    public Gradient lightGradient = new Gradient();
    
	public override void UpdateComponent(SkyRenderer skyRenderer, NearCelestialBody celestialBody, GeoCoordinates observerLocation, UniversalTime localTime)
    {
        // Vector3.back under the body's rotation points from the body toward the observer, so the
        // light shines down from the body's sky position.
        Vector3 lightDir_General = celestialBody.GetRotation(skyRenderer) * Vector3.back;
        
	    if(transform.forward != lightDir_General)
        {
            transform.forward = lightDir_General;
	    }

        UpdateColor(skyRenderer, celestialBody);
    }

    public void UpdateColor(SkyRenderer skyRenderer, NearCelestialBody celestialBody)
    {
        Color lightColor = Color.black;

        switch(colorMode)
        {
            case ColorMode.ByTimeOfDay:
                {
                    float time = (float)skyRenderer.localTime.NormalizedTimePastMidnight;
                    lightColor = lightGradient.Evaluate(time);
                }
                break;
            case ColorMode.ByElevation:
                {
                    // Asin(-forward.y) is the body's elevation in radians; it is clamped at 0 and
                    // divided by π/2, so a body 30° up gives forward.y = -0.5 and a gradient
                    // position of 1/3.
                    lightColor = lightGradient.Evaluate(Mathf.Max(Mathf.Asin(-transform.forward.y),0f) / Mathf.PI * 2f);
                }
                break;
            case ColorMode.ByScattering:
                {
                    Atmosphere atmosphere = skyRenderer.GetSkyComponent<Atmosphere>();
                    // Without an Atmosphere the method returns early and the light keeps its
                    // previous color.
                    if (atmosphere == null)
                        return;
                    lightColor = atmosphere.GetNormalizedLightColor(skyRenderer, celestialBody, -transform.forward, Camera.main);
                    
                    switch(attenuationMode)
                    {
                        case AttenuationMode.ByGradient:
                            {
                                lightColor *= lightGradient.Evaluate(Mathf.Asin(Mathf.Max(-transform.forward.y, 0f)) / Mathf.PI * 2f);
                            }
                            break;
                        case AttenuationMode.ByElevation:
                            {
                                // Scales by the sine of elevation, which is 0 at or below the
                                // horizon and 1 overhead; DontAttenuate has no case and leaves the
                                // scattered color unchanged.
                                lightColor *= Mathf.Max(-transform.forward.y, 0f);
                            }
                            break;
                    }
                }
                break;
        }

        if (GetComponent<Light>().color != lightColor)
            GetComponent<Light>().color = lightColor;
    }
}
