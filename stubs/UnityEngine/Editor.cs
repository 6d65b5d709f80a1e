// Plain stand-in for Unity's editor: one scene view that can be repainted, and the selection.
// Only the members the project calls.
using UnityEngine;

namespace UnityEditor
{
    public sealed class SceneView
    {
        public delegate void OnSceneFunc(SceneView sceneView);

        public static OnSceneFunc onSceneGUIDelegate;

        public SceneView()
        {
            GameObject cameraObject = new GameObject("SceneCamera");
            cameraObject.hideFlags = HideFlags.HideAndDontSave;
            camera = cameraObject.AddComponent<Camera>();
        }

        public Camera camera { get; private set; }

        /// <summary>
        /// Draws the view anew into Host.Draws: its scene GUI callbacks, then the gizmos of the
        /// selected object (OnDrawGizmosSelected).
        /// </summary>
        public void Repaint()
        {
            Host.Draws.Clear();
            Host.currentCamera = camera;
            if (onSceneGUIDelegate != null)
                onSceneGUIDelegate(this);
            GameObject selected = Selection.activeGameObject;
            if (selected)
            {
                foreach (MonoBehaviour behaviour in selected.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (behaviour.gameObject == selected && behaviour.enabled)
                        Host.Send(behaviour, "OnDrawGizmosSelected");
                }
            }
            Host.currentCamera = null;
        }
    }

    public static class Selection
    {
        public static GameObject activeGameObject { get; set; }
    }
}
