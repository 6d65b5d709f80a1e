/*
 * Wraps a shader or shader name and creates its Material only when first asked, keeping it cached,
 * hidden and unsaved; an implicit conversion lets the wrapper be passed wherever a Material is
 * expected.
 */
using System;
using UnityEngine;

sealed internal class InstantMaterial {
    Material material = null;
    string shaderName = null;
    Shader shader = null;

    public InstantMaterial(Shader shader) {
        this.shader = shader;
    }

    public InstantMaterial(String shaderName) {
        this.shaderName = shaderName;
    }

    public Material GetMaterial() {
        if(!material) {
            if(shader == null && shaderName == null) {
                throw new Exception("No Shader assigned!");
            }
            if(shader == null) {
                shader = Shader.Find(shaderName);
            }
            // An unsupported shader yields null and nothing is cached, so each later request
            // checks again.
            if(!shader.isSupported) {
                Debug.LogWarning("The shader " + shaderName + " isn't supported by this system!");
                return null;
            }
            material = new Material(shader);
            material.hideFlags = HideFlags.HideAndDontSave;
        }
        return material;
    }

    public static implicit operator Material(InstantMaterial instantMaterial) {
        return instantMaterial.GetMaterial();
    }

}
