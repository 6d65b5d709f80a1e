/*
 * Coordinates the sky. SkyComponents register here and are kept sorted by Queue; LateUpdate
 * updates each one, and only in play mode or a build it picks cameras by cameraMode and draws the
 * sky for each. A sky draw queues a background sphere, each component's draws and a large
 * depth-reset cube through Graphics.DrawMesh on renderLayer. Scene-view drawing goes through
 * OnSceneViewRender, reached by hooking a SkySceneViewHook type found by reflection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.Reflection;

[ExecuteInEditMode]
public class SkyRenderer : MonoBehaviour
{
    public enum CameraMode
    {
        All = 0,
        OnlyListed = 1,
        IncludeListed = 2,
        IgnoreListed = 3,
        OnlyForwardRendering = 4
    }

    public GeoCoordinates observerLocation = new GeoCoordinates();

    public UniversalTime localTime = new UniversalTime();
    public CameraMode cameraMode = CameraMode.All;

    /// <summary>
    /// Read only by the OnlyListed, IncludeListed and IgnoreListed modes.
    /// </summary>
    public List<Camera> cameraList;

    /// <summary>
    /// Lower bound for the depth scale in CelestialBody.GetMatrix.
    /// </summary>
    public float minimalCelObjDepth = 0.9f;
    public int renderLayer = 0;
    
    private List<SkyComponent> skyComponents = new List<SkyComponent>();
    private List<Camera> camerasInternal = new List<Camera>();

    private InstantMaterial backgroundMaterial = new InstantMaterial("RealisticSky/SkyBackground");
    private InstantMaterial zResetMaterial = new InstantMaterial("RealisticSky/ZReset");

    public bool renderInEditor = true;

    public System.Collections.IEnumerable SkyComponents
    {
        get { return skyComponents; }
    }

    void LateUpdate()
    {
        foreach (SkyComponent skyComponent in skyComponents)
        {
            skyComponent.UpdateComponent(this, observerLocation, localTime);
        }
        // In edit mode the components still update, but game cameras are not drawn here.
        if (Application.isEditor && !Application.isPlaying)
            return;
        camerasInternal.Clear();
        switch (cameraMode)
        {
            case CameraMode.All:
                camerasInternal.AddRange(Camera.allCameras);
                break;
            case CameraMode.IgnoreListed:
                camerasInternal.AddRange(Camera.allCameras);
                camerasInternal.RemoveAll(obj => cameraList.Contains(obj));
                break;
            case CameraMode.OnlyListed:
                camerasInternal.AddRange(cameraList.ToArray());
                break;
            case CameraMode.IncludeListed:
                camerasInternal.AddRange(cameraList.ToArray());
                // Gives the same cameras as All, with listed ones first and each only once; listed
                // cameras that are missing from Camera.allCameras are also kept.
                camerasInternal.AddRange(System.Array.FindAll(Camera.allCameras, obj => !cameraList.Contains(obj)));
                break;
            case CameraMode.OnlyForwardRendering:
                camerasInternal.AddRange(Camera.allCameras);
                // Deferred cameras are dropped by their actual rendering path, not by the
                // requested one.
                camerasInternal.RemoveAll(obj => (obj.actualRenderingPath == RenderingPath.DeferredLighting || obj.actualRenderingPath == RenderingPath.DeferredShading));
                break;
        }
        
        // Removes destroyed or missing entries, which cameraList can hold, before any draw call.
        camerasInternal.RemoveAll(obj => !obj);

        RenderSkyForCameras(camerasInternal);
    }

    private void RenderSkyForCameras(List<Camera> cameras)
    {
        foreach (Camera camera in cameras)
        {
            RenderSkyForCamera(camera);
        }
    }
    
    private void RenderSkyForCamera(Camera cam)
    {
        // Sky geometry is centered on the camera and scaled by farClipPlane, and every component
        // draws with this same matrix.
        Matrix4x4 localMatrix = Matrix4x4.TRS(cam.transform.position, Quaternion.identity, Vector3.one * cam.farClipPlane);
        DrawSkyObject(localMatrix, backgroundMaterial, cam);
        foreach (SkyComponent skyComponent in skyComponents)
        {
            skyComponent.DrawComponent(this, cam, localMatrix);
        }
        // The reset cube spans 875 times farClipPlane across and 1.75 times in depth, turned with
        // the camera, and is queued after all components.
        Matrix4x4 resetMatrix = Matrix4x4.TRS(cam.transform.position, cam.transform.rotation, new Vector3(500, 500f, 1f) * cam.farClipPlane*1.75f);
        DrawSkyObject(MeshPrimitives.Cube, resetMatrix, zResetMaterial, cam);
    }

    public void RegisterComponent(SkyComponent skyComponent){
        if (skyComponents.Contains(skyComponent))
            return;
        skyComponents.Add(skyComponent);
        // Sorting on every change keeps update and draw order ascending by Queue; equal Queue
        // values get no fixed order because List.Sort is unstable.
        skyComponents.Sort((x,y) => x.Queue.CompareTo(y.Queue));
    }

    public void UnregisterComponent(SkyComponent skyComponent)
    {
        if (!skyComponents.Contains(skyComponent))
            return;
        skyComponents.Remove(skyComponent);
        skyComponents.Sort((x, y) => x.Queue.CompareTo(y.Queue));
    }

    public T GetSkyComponent<T>() where T : class 
    {
        foreach(SkyComponent sc in skyComponents)
        {
            // Returns the first match in Queue order, or null if there is none.
            T tc = sc as T;
            if (tc != null)
                return tc;
        }
        return null;
    }
    
    public void DrawSkyObject(Matrix4x4 localMatrix, Material material, Camera cam, MaterialPropertyBlock properties = null)
    {
        DrawSkyObject(MeshPrimitives.Sphere, localMatrix, material, cam, properties);
    }

    public void DrawSkyObject(Mesh mesh, Matrix4x4 localMatrix, Material material, Camera cam, MaterialPropertyBlock properties = null)
    {
        Graphics.DrawMesh(mesh, localMatrix, material, renderLayer, cam, 0, properties);
    }

    void OnEnable()
    {
        if (!Application.isEditor)
            return;
        Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
        System.Type sceneViewHook = null;
        foreach (Assembly a in assemblies)
        {
            // Searched by simple type name across every loaded assembly; if no assembly defines
            // it, the hook step is skipped.
            System.Type type = a.GetType("SkySceneViewHook");
            if(type != null)
            {
                sceneViewHook = type;
                break;
            }
        }
        if (sceneViewHook != null)
        {
            MethodInfo updateMethod = sceneViewHook.GetMethod("HookEditorUpdate", BindingFlags.Static | BindingFlags.Public);
            updateMethod.Invoke(null, new object[] { this }); 
        }
    }

    void OnDisable()
    {
        if (!Application.isEditor)
            return;
        Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
        System.Type sceneViewHook = null;
        foreach (Assembly a in assemblies)
        {
            System.Type type = a.GetType("SkySceneViewHook");
            if (type != null)
            {
                sceneViewHook = type;
                break;
            }
        }
        if (sceneViewHook != null)
        {
            MethodInfo unHookMethod = sceneViewHook.GetMethod("UnHookEditorUpdate", BindingFlags.Static | BindingFlags.Public);
            unHookMethod.Invoke(null, new object[0]);
        }
    }

    public void OnSceneViewRender(Camera sceneCamera)
    {
        // With renderInEditor off the scene view gets no sky, while game cameras are unaffected.
        if (!renderInEditor)
            return;
        RenderSkyForCamera(sceneCamera);
    }

}
