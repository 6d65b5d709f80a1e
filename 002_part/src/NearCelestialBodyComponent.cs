/*
 * Base for add-ons of a NearCelestialBody. While enabled, including in edit mode, each add-on is
 * registered on the NearCelestialBody of its own GameObject, which must be present.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class NearCelestialBodyComponent : MonoBehaviour
{
    
    public virtual void UpdateComponent(SkyRenderer skyRenderer, NearCelestialBody celestialBody, GeoCoordinates observerLocation, UniversalTime localTime)
    {
    }
    
    void OnEnable()
    {
        NearCelestialBody body = GetComponent<NearCelestialBody>();
        body.RegisterComponent(this);
    }

    void OnDisable()
    {
        NearCelestialBody body = GetComponent<NearCelestialBody>();
        body.UnregisterComponent(this);
    }
}
