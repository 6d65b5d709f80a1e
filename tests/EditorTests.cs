/*
 * Checks that a SceneView repaint draws the sky background and then the z reset for that view's
 * camera. It draws nothing once renderInEditor is cleared or the SkyRenderer is disabled.
 */
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so Host.Reset() runs before each one.
    /// </summary>
    public EditorTests()
    {
        Host.Reset();
    }

    [Fact]
    public void SceneViewDrawsTheSkyWhileHookedAndRenderInEditorIsSet()
    {
        Application.isEditor = true;
        Application.isPlaying = false;
        SkyRenderer sky = new GameObject("Sky").AddComponent<SkyRenderer>();
        SceneView view = new SceneView();

        view.Repaint();
        Assert.Equal(new[] { "RealisticSky/SkyBackground", "RealisticSky/ZReset" }, Host.Draws.Select(d => d.shaderName));
        Assert.All(Host.Draws, d => Assert.Same(view.camera, d.camera));

        sky.renderInEditor = false;
        view.Repaint();
        Assert.Empty(Host.Draws);

        sky.renderInEditor = true;
        sky.enabled = false;
        view.Repaint();
        Assert.Empty(Host.Draws);
    }
}
