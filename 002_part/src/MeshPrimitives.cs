/*
 * Supplies Unity's built-in cube and sphere meshes, made on first request by spawning a temporary
 * primitive, keeping its shared mesh and destroying the object at once; later requests return the
 * cached mesh.
 */
using System;
using UnityEngine;

internal static class MeshPrimitives {

    static Mesh boxMesh = null, sphereMesh = null;

    public static Mesh Cube { get { return GetCubeMesh(); } }

    public static Mesh Sphere { get { return GetSphereMesh(); } }

    private static Mesh GetSphereMesh() {
        // Unity's null test also catches a destroyed mesh, which is then fetched again.
        if(!sphereMesh)
        {
            GameObject tempGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphereMesh = tempGo.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.DestroyImmediate(tempGo);
        }
        return sphereMesh;
    }

    private static Mesh GetCubeMesh() {
        if(!boxMesh)
        {
            GameObject tempGo = GameObject.CreatePrimitive(PrimitiveType.Cube);
            boxMesh = tempGo.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.DestroyImmediate(tempGo);
        }
        return boxMesh;
    }
}
