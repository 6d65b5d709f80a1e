using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SkyComponent is a small snippet of code that is aware of the environment and is attached to a
/// SkyRenderer MonoBehaviour.
/// </summary>
[ExecuteInEditMode]
public abstract class SkyComponent : MonoBehaviour {

    /// <summary>
    /// You can change where in the rendering queue your SkyComponent is drawn.
    /// 2000 for Celestial Bodies
    /// </summary>
    public abstract int Queue {
        // Components are ordered in the renderer queue by this value.
        get;
    }

    public virtual void UpdateComponent(SkyRenderer skyRenderer, GeoCoordinates observerLocation, UniversalTime localTime) {
    }

    public virtual void DrawComponent(SkyRenderer skyRenderer, Camera camera, Matrix4x4 baseMatrix) {
    }

    /// <summary>
    /// Registration follows the enabled state and uses the SkyRenderer on the same GameObject.
    /// </summary>
    private void OnEnable() {
        SkyRenderer rendererLogic = GetComponent<SkyRenderer>();
        rendererLogic.RegisterComponent(this);
    }

    private void OnDisable() {
        SkyRenderer rendererLogic = GetComponent<SkyRenderer>();
        rendererLogic.UnregisterComponent(this);
    }
}
