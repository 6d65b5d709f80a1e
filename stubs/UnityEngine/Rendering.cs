// Plain stand-in for Unity's engine: shaders, materials, textures, cameras, lights and drawing.
// Nothing is rasterised: each draw goes into Host.Draws for example/ and the tests to read. Only
// the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static Dictionary<string, Shader> shipped;
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        /// <summary>
        /// Always true in this stub; Unity reports whether the shader can run on the current
        /// graphics hardware.
        /// </summary>
        public bool isSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the shader that a *.shader file beside the program declares under that name, or
        /// null when none does.
        /// </summary>
        public static Shader Find(string name)
        {
            // Shader files are scanned once, at the first call, and only under the program's base
            // directory; Unity looks the name up among the shaders included in the build.
            if (shipped == null)
            {
                shipped = new Dictionary<string, Shader>();
                foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.shader", SearchOption.AllDirectories))
                {
                    Match match = Regex.Match(File.ReadAllText(file), "^\\s*Shader\\s+\"([^\"]+)\"", RegexOptions.Multiline);
                    if (match.Success)
                        shipped[match.Groups[1].Value] = new Shader { name = match.Groups[1].Value };
                }
            }
            Shader shader;
            return shipped.TryGetValue(name, out shader) ? shader : null;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
                propertyIds[name] = id = propertyIds.Count + 1;
            return id;
        }
    }

    /// <summary>
    /// Keeps the values set on it by property name.
    /// </summary>
    public sealed class Material : Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            if (shader == null)
                throw new ArgumentNullException("shader");
            this.shader = shader;
            name = shader.name;
        }

        public Shader shader { get; private set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }

        public Texture GetTexture(string name) { return Get<Texture>(name); }
        public Matrix4x4 GetMatrix(string name) { return Get<Matrix4x4>(name); }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public Color GetColor(string name) { return Get<Color>(name); }

        private T Get<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Makes this the material of the GL drawing that follows.
        /// </summary>
        public bool SetPass(int pass)
        {
            // The pass index is ignored and true is always returned here; Unity activates that
            // pass for the GL drawing that follows and returns false when it cannot be used.
            GL.material = this;
            return true;
        }
    }

    /// <summary>
    /// Keeps the values added to it by property ID.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void AddColor(string name, Color value) { AddColor(Shader.PropertyToID(name), value); }
        public void AddColor(int nameID, Color value) { values[nameID] = value; }
        public void AddVector(string name, Vector4 value) { AddVector(Shader.PropertyToID(name), value); }
        public void AddVector(int nameID, Vector4 value) { values[nameID] = value; }
        public void AddFloat(string name, float value) { AddFloat(Shader.PropertyToID(name), value); }
        public void AddFloat(int nameID, float value) { values[nameID] = value; }

        public Color GetColor(string name) { return Get<Color>(name); }
        public Vector4 GetVector(string name) { return Get<Vector4>(name); }
        public float GetFloat(string name) { return Get<float>(name); }

        private T Get<T>(string name)
        {
            object value;
            return values.TryGetValue(Shader.PropertyToID(name), out value) ? (T)value : default(T);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// depth is ignored in this stub; Unity uses it as the bit count of the depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
        DeferredShading = 3
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public sealed class Camera : Behaviour
    {
        private float? aspectRatio;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public DepthTextureMode depthTextureMode = DepthTextureMode.None;

        /// <summary>
        /// The screen's width over its height unless set.
        /// </summary>
        public float aspect
        {
            get { return aspectRatio ?? (float)Screen.width / Screen.height; }
            set { aspectRatio = value; }
        }

        public RenderingPath actualRenderingPath
        {
            // UsePlayerSettings always resolves to Forward here; Unity resolves it from the player
            // settings and what the hardware supports.
            get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; }
        }

        /// <summary>
        /// The enabled cameras on active objects that are not hidden, in the order they were made.
        /// </summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (GameObject gameObject in Host.Objects)
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null && camera.enabled && gameObject.activeInHierarchy && (gameObject.hideFlags & HideFlags.HideInHierarchy) == 0)
                        cameras.Add(camera);
                }
                return cameras.ToArray();
            }
        }

        /// <summary>
        /// The first enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get { return Array.Find(allCameras, camera => camera.tag == "MainCamera"); }
        }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public LightType type = LightType.Point;
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
        {
            if (material == null)
                throw new ArgumentNullException("material");
            Host.Draws.Add(new DrawCall { kind = "DrawMesh", mesh = mesh, matrix = matrix, material = material, camera = camera, properties = properties });
        }

        /// <summary>
        /// Copies the image unchanged.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Only the source's name and the current camera are recorded and dest is ignored;
            // Unity copies into dest, or to the screen when dest is null.
            Host.Draws.Add(new DrawCall { kind = "Blit", camera = Host.currentCamera, text = source == null ? null : source.name });
        }
    }

    public static class GL
    {
        public const int QUADS = 7;

        internal static Material material;
        private static List<Vector3> vertices;

        /// <summary>
        /// These four are empty in this stub: no matrix stack, orthographic projection or texture
        /// coordinate is kept, unlike Unity's GL.
        /// </summary>
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void MultiTexCoord2(int unit, float x, float y) { }

        public static void Begin(int mode)
        {
            // mode is ignored, so End records every primitive as GL.QUADS; Unity draws the
            // primitive type it is given.
            vertices = new List<Vector3>();
        }

        public static void Vertex3(float x, float y, float z)
        {
            vertices.Add(new Vector3(x, y, z));
        }

        /// <summary>
        /// Records the quad with the material of the last SetPass.
        /// </summary>
        public static void End()
        {
            Host.Draws.Add(new DrawCall { kind = "GL.QUADS", material = material, camera = Host.currentCamera, vertices = vertices.ToArray() });
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            Host.Draws.Add(new DrawCall { kind = "Gizmos.DrawWireCube", matrix = Matrix4x4.TRS(center, Quaternion.identity, size), color = color });
        }
    }

    public sealed class GUIStyle
    {
    }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Records the box with its rect on the screen, after GUI.matrix.
        /// </summary>
        public static void Box(Rect position, string text, GUIStyle style)
        {
            Vector3 min = matrix.MultiplyPoint(new Vector3(position.x, position.y, 0));
            Vector3 max = matrix.MultiplyPoint(new Vector3(position.x + position.width, position.y + position.height, 0));
            Host.Draws.Add(new DrawCall { kind = "GUI.Box", rect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y), text = text });
        }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// One recorded draw of the stand-in; which fields are set depends on its kind.
    /// </summary>
    public sealed class DrawCall
    {
        public string kind;
        public Mesh mesh;
        public Matrix4x4 matrix;
        public Material material;
        public Camera camera;
        public MaterialPropertyBlock properties;
        public Rect rect;
        public string text;
        public Color color;
        public Vector3[] vertices;

        public string shaderName
        {
            get { return material == null ? null : material.shader.name; }
        }

        public override string ToString()
        {
            switch (kind)
            {
                case "GUI.Box":
                    return kind + " " + rect + " \"" + text + "\"";
                case "Gizmos.DrawWireCube":
                    return kind + " center " + matrix.MultiplyPoint(Vector3.zero) + " size " + new Vector3(matrix[0, 0], matrix[1, 1], matrix[2, 2]);
                default:
                    return kind + (mesh == null ? "" : " " + mesh.name) + (material == null ? "" : " " + shaderName) + (camera == null ? "" : " camera " + camera.gameObject.name);
            }
        }
    }
}
