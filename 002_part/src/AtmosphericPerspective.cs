/*
 * Applies a full-screen atmospheric scattering pass to the camera image, using an Atmosphere and a
 * lighting NearCelestialBody. Each frame OnRenderImage gets a material from CheckResources, which
 * also requests the camera's depth texture. It then fills the shader with the camera's corner rays
 * and position plus the atmosphere and light values, and draws through CustomBlit. If depth is
 * unsupported, the material is null or a reference is missing, the image is copied unchanged and
 * the component disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AtmosphericPerspective : MonoBehaviour
{
    
    public Atmosphere atmosphere;
    public NearCelestialBody lightSource;
    public float horizontalScatterStrength;
    public float verticalScatterStrength;
    public float cutoffDepth = 1f;
    /// <summary>
    /// Read every frame by CheckResources, so toggling it switches between the two shaders at once.
    /// </summary>
    public bool useGammaSpace = false;

    [HideInInspector]
    private InstantMaterial atmosphereMaterial = new InstantMaterial("RealisticSky/AtmosphericPerspectivePP");
    private InstantMaterial atmosphereGammaMaterial = new InstantMaterial("RealisticSky/AtmosphericPerspectivePPGamma");
    
    private void Start()
    {
        CheckResources();
    }
    
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        Material atmoMat = CheckResources();
        if (atmoMat == null)
        {
            Graphics.Blit(source, destination);
            // Disabling stops further OnRenderImage calls, so the effect stays off until it is
            // re-enabled, even if support or references appear later.
            enabled = false;
            return;
        }
        
        if (!atmosphere || !lightSource)
        {
            Debug.LogWarning("Please assign a reference to a Atmosphere component and an illuminating NearCelestialBody to this image effect.", this);
            Graphics.Blit(source, destination);
            enabled = false;
            return;
        }
        

        Matrix4x4 frustumCorners = Matrix4x4.identity;
        
        float halfFov = GetComponent<Camera>().fieldOfView * 0.5f;
    
        // toRight and toTop are half-extents of the view plane at unit distance along forward; a
        // 60 degree field of view gives tan(30°) ≈ 0.577, so toTop has length 0.577 and toRight
        // 0.577 times the aspect.
        Vector3 toRight = GetComponent<Camera>().transform.right * Mathf.Tan(halfFov * Mathf.Deg2Rad) * GetComponent<Camera>().aspect;

        Vector3 toTop = GetComponent<Camera>().transform.up * Mathf.Tan(halfFov * Mathf.Deg2Rad);

        Vector3 topLeft = GetComponent<Camera>().transform.forward - toRight + toTop;
        Vector3 topRight = GetComponent<Camera>().transform.forward + toRight + toTop;

        Vector3 bottomRight = GetComponent<Camera>().transform.forward + toRight - toTop;
        Vector3 bottomLeft = GetComponent<Camera>().transform.forward - toRight - toTop;
        
        // The row order top-left, top-right, bottom-right, bottom-left must stay in step with the
        // vertex z values in CustomBlit.
        frustumCorners.SetRow(0, topLeft);
        frustumCorners.SetRow(1, topRight);
        frustumCorners.SetRow(2, bottomRight);
        frustumCorners.SetRow(3, bottomLeft);
        
        atmoMat.SetMatrix("_FrustumCornersWS", frustumCorners);
        atmoMat.SetVector("_CameraWS", GetComponent<Camera>().transform.position);
        // Exp(strength*0.14) maps a strength of 0 to 1 and keeps the factor positive for negative
        // strengths.
        atmoMat.SetFloat("_HorizontalStrength", Mathf.Exp(horizontalScatterStrength * 0.14f));
        atmoMat.SetFloat("_VerticalStrength", Mathf.Exp(verticalScatterStrength * 0.14f) );
        atmoMat.SetFloat("_ZCutoff", cutoffDepth);

        // Each unit of rayleighScattering or mieScattering doubles the coefficient: for krESun a
        // value of 1 gives 0.0025 and 2 gives 0.005.
        float krESun = 0.0025f * Mathf.Pow(2, atmosphere.rayleighScattering - 1f);
        float kmESun = 0.0015f * Mathf.Pow(2, atmosphere.mieScattering - 1f);

        // Each wavelength is scaled by 0.001 and raised to -4, so 650 gives 0.65^-4 ≈ 5.6, and
        // shorter wavelengths get larger values.
        atmoMat.SetVector("_InvWaveLength", new Vector3(Mathf.Pow(atmosphere.wavelength.x * 0.001f, -4.0f), Mathf.Pow(atmosphere.wavelength.y * 0.001f, -4.0f), Mathf.Pow(atmosphere.wavelength.z * 0.001f, -4.0f)));

        atmoMat.SetFloat("_OuterRadius", atmosphere.atmosphereRadius * 1000f);
        atmoMat.SetFloat("_InnerRadius", atmosphere.planetRadius * 1000f);
        atmoMat.SetFloat("_SeaLevel", atmosphere.seaLevel * 1000f);
        atmoMat.SetFloat("_AvgDHeight", atmosphere.averageDensityHeight);
        atmoMat.SetFloat("_Foggyness", Mathf.Exp(atmosphere.foggyness) - 1);
        atmoMat.SetVector("_LightDir", lightSource.GetRotation(atmosphere.GetComponent<SkyRenderer>()) * Vector3.forward);
        atmoMat.SetColor("_LightColor", lightSource.emissiveLightColor);
        atmoMat.SetFloat("_KrELight", lightSource.atmosphereBrightness * krESun);
        atmoMat.SetFloat("_KmELight", lightSource.atmosphereBrightness * kmESun);
        atmoMat.SetFloat("_Kr4PI", 4f * Mathf.PI * krESun);
        atmoMat.SetFloat("_Km4PI", 4f * Mathf.PI * kmESun);
        CustomBlit(source, destination, atmoMat);
    }

    private void CustomBlit(RenderTexture source, RenderTexture dest, Material atmoMat)
    {
        // Draws its own quad so that each vertex can carry a z value; after LoadOrtho, x and y run
        // 0..1 across the target.
        RenderTexture.active = dest;
        atmoMat.SetTexture("_MainTex", source);
        atmoMat.SetPass(0);        
        
        GL.PushMatrix();
        GL.LoadOrtho();

        GL.Begin(GL.QUADS);
        
        //bottomleft
        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        // The z values 3, 2, 1, 0 equal the rows of _FrustumCornersWS that hold the same corner,
        // so reordering either side breaks the pairing.
        GL.Vertex3(0.0f, 0.0f, 3.0f);
        
        //bottomright
        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 2.0f);

        //topright
        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 1.0f);
        
        //topleft
        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.0f);

        
        GL.End();
        GL.PopMatrix();
    }

    private Material CheckResources()
    {
        if (!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth))
        {
            Debug.Log("Depth Textures not supported. Disabling Atmospheric Perspective Postprocess");
            return null;
        }
        // OR-ing the flag keeps any depth texture modes already set on the camera.
        GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
        return useGammaSpace ? atmosphereGammaMaterial.GetMaterial() : atmosphereMaterial.GetMaterial();
    }
    
}
