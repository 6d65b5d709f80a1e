using UnityEngine;

public static class SkyClouds
{
    public static GameObject[] Build(GameObject sky, Light sun)
    {
        return new GameObject[0];
    }

    public static void Print(GameObject[] clouds)
    {
    }
}
