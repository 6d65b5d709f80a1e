/*
 * Adds nothing, so its sky position stays whatever celestialCoordinates holds.
 */
using UnityEngine;

public class FixedCelestialBody : NearCelestialBody
{
}
