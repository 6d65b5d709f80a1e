using UnityEditor;
using UnityEngine;

/// <summary>
/// Editor script: SkyRenderer finds it by name when enabled in the editor, and each scene-view
/// repaint then draws the sky for that view's camera.
/// </summary>
public class SkySceneViewHook
{
    static SkyRenderer skyRenderer;

    public static void HookEditorUpdate(SkyRenderer renderer)
    {
        skyRenderer = renderer;
        SceneView.onSceneGUIDelegate -= OnSceneGUI;
        SceneView.onSceneGUIDelegate += OnSceneGUI;
    }

    public static void UnHookEditorUpdate()
    {
        SceneView.onSceneGUIDelegate -= OnSceneGUI;
        skyRenderer = null;
    }

    static void OnSceneGUI(SceneView sceneView)
    {
        if (skyRenderer)
            skyRenderer.OnSceneViewRender(sceneView.camera);
    }
}
