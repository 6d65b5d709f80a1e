/*
 * Base for sky objects placed by celestial coordinates. GetMatrix builds the transform that draws
 * a body as a small quad, pushed out along its sky direction toward the far plane.
 */
using UnityEngine;

public abstract class CelestialBody : MonoBehaviour
{
    
    public CelestialCoordinates celestialCoordinates = new CelestialCoordinates();
    
    public float size = 1f;
    public float distance = 10f;
    public float brightness = 1f;
   
    public Color surfaceColor = Color.black;

    public Quaternion GetRotation(SkyRenderer skyRenderer){
        return celestialCoordinates.GetRotation(skyRenderer.observerLocation, skyRenderer.localTime);
    }

    public Matrix4x4 GetMatrix(Matrix4x4 baseMatrix, Camera cam, SkyRenderer skyRenderer)
    {
        // A larger distance moves depthScale from its lower bound toward 1: with
        // minimalCelObjDepth 0.9 and distance 10, t ≈ 0.0005 and depthScale ≈ 0.90005.
        float depthScale = Mathf.Lerp(Mathf.Max(skyRenderer.minimalCelObjDepth, cam.nearClipPlane / cam.farClipPlane), 1f, 1f - Mathf.Exp(-distance * 0.00005f));
        Quaternion quadRotation = GetRotation(skyRenderer);
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, quadRotation, Vector3.one * depthScale);
        Matrix4x4 positionMatrix = Matrix4x4.TRS(Vector3.forward, Quaternion.identity, Vector3.one);
        Matrix4x4 sizeMatrix = Matrix4x4.Scale(Vector3.one * size * 0.1f);
        return (baseMatrix * rotationMatrix * positionMatrix * sizeMatrix);
    }
}
