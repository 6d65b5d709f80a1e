/*
 * A sky body that can glow or be lit by another body, drawn with one lazily built material and
 * per-draw property blocks. GetMaterial must run before either property-block method, because it
 * also resolves the shader property IDs those methods use. Components register themselves here
 * while enabled and are exposed through SubComponents.
 */
using System.Collections.Generic;
using UnityEngine;

public class NearCelestialBody : CelestialBody
{

    public Texture texture = null;
    public float softShadingExponent = 1f;
    public Color emissiveLightColor = Color.white;
    public float emissiveBrightness = 10f;
    public float atmosphereBrightness = 10f;

    public bool emitsLight = false;
    public bool lightsAtmosphere = false;

    private List<NearCelestialBodyComponent> celestialBodyComponents = new List<NearCelestialBodyComponent>();

    private Material material;
    private Material materialBlack;
    /// <summary>
    /// These IDs stay 0 until GetMaterial first creates the material.
    /// </summary>
    private int emissiveColorID, lightDirID, lightColorID, shadingHardnessID;
    
    public System.Collections.IEnumerable SubComponents
    {
        get { return celestialBodyComponents; }
    }

    public Material GetMaterial()
    {
        if (material == null)
        {
            material = new Material(Shader.Find("RealisticSky/CelestialBody"));
            // HideAndDontSave keeps the material out of scene saving, so OnDestroy has to destroy
            // it.
            material.hideFlags = HideFlags.HideAndDontSave;
            emissiveColorID = Shader.PropertyToID("_EmissiveColor");
            lightDirID = Shader.PropertyToID("_LightDir");
            lightColorID = Shader.PropertyToID("_LightColor");
            shadingHardnessID = Shader.PropertyToID("_ShadingHardness");
        }
        // The texture is reassigned on every call, so inspector changes reach the shared material.
        material.SetTexture("_MainTex", texture);
        return material;
    }

    void OnDestroy()
    {
        if (material != null)
            DestroyImmediate(material);
    }

    public MaterialPropertyBlock GetEmissiveMaterialProperties()
    {
        MaterialPropertyBlock properties = new MaterialPropertyBlock();
        // In emissive mode the glow is surfaceColor times brightness and the light color is black,
        // so only the emission shows.
        properties.AddColor(emissiveColorID, surfaceColor * brightness);
        properties.AddVector(lightDirID, Vector3.forward);
        properties.AddColor(lightColorID, Color.black);
        return properties;
    }
    
    
    public MaterialPropertyBlock GetIlluminatedMaterialProperties(SkyRenderer skyRenderer, NearCelestialBody illuminatingBody)
    {
        MaterialPropertyBlock properties = new MaterialPropertyBlock();
        Vector3 lightPoint = illuminatingBody.GetRotation(skyRenderer) * Vector3.forward * illuminatingBody.distance;
        Vector3 celObjPoint = GetRotation(skyRenderer) * Vector3.forward * distance;
        // Each body is placed at its own distance along its sky direction, and the normalized
        // difference points from this body toward the light.
        Vector3 lightDir = lightPoint - celObjPoint;
        properties.AddColor(emissiveColorID, Color.black);
        properties.AddFloat(shadingHardnessID, softShadingExponent);
        properties.AddVector(lightDirID, lightDir.normalized);
        properties.AddColor(lightColorID, illuminatingBody.emissiveLightColor * illuminatingBody.emissiveBrightness);
        return properties;
    }
    
    public void RegisterComponent(NearCelestialBodyComponent celestialBodyComponent)
    {
        // Duplicate registrations are ignored, so repeated OnEnable calls leave a single entry.
        if (celestialBodyComponents.Contains(celestialBodyComponent))
            return;
        celestialBodyComponents.Add(celestialBodyComponent);
    }

    public void UnregisterComponent(NearCelestialBodyComponent celestialBodyComponent)
    {
        if (!celestialBodyComponents.Contains(celestialBodyComponent))
            return;
        celestialBodyComponents.Remove(celestialBodyComponent);
    }

    public virtual void UpdatePosition(UniversalTime localTime, GeoCoordinates geoCoordinate)
    {
    }
}
