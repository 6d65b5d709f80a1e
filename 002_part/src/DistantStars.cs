/*
 * Draws each star in a list as a small object placed one unit out along its direction in the sky.
 * UpdateComponent converts each star's celestial coordinates to horizontal ones for the observer
 * and time. DrawComponent then turns those into a rotation and draws the star with a per-star
 * block carrying its color and intensity.
 */
using UnityEngine;
using System.Collections.Generic;

public class DistantStars : SkyComponent
{
	override public int Queue { get { return 1000; } }

	public List<DistantStar> distantStars = new List<DistantStar>();

	InstantMaterial starMaterial = new InstantMaterial("RealisticSky/DistantStar");

	public override void UpdateComponent(SkyRenderer skyRenderer, GeoCoordinates observerLocation, UniversalTime localTime)
	{
		foreach(DistantStar star in distantStars)
		{
			star.UpdateHorizontalCoordinates(observerLocation, localTime);
		}
	}

	public override void DrawComponent(SkyRenderer skyRenderer, Camera cam, Matrix4x4 baseMatrix)
	{
		foreach(DistantStar star in distantStars)
		{
			Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, star.GetRotation(), Vector3.one);
			// Applied right to left: the star is scaled by size * 0.01, moved one unit forward,
			// and rotated to its direction. A size of 5 gives 0.05.
			Matrix4x4 distanceMatrix = Matrix4x4.TRS(Vector3.forward, Quaternion.identity, Vector3.one);
			Matrix4x4 scaleMatrix = Matrix4x4.Scale(Vector3.one * star.size * 0.01f);
			Matrix4x4 matrix = baseMatrix * rotationMatrix * distanceMatrix * scaleMatrix;

			skyRenderer.DrawSkyObject(matrix, starMaterial, cam, star.GetMaterialProperties());
		}
	}
}

[System.Serializable]
public class DistantStar
{
	public string name;
	public float brightness;
	public float size;
	public Color emissiveColor;

	public HorizontalCoordinates horizontalCoordinates;
	public CelestialCoordinates celestialCoordinates = new CelestialCoordinates();

	public Quaternion GetRotation ()
	{
		// Elevation is negated because a positive rotation about x tilts forward downward.
		return Quaternion.Euler(-horizontalCoordinates.Elevation, horizontalCoordinates.Azimuth, 0);
	}

	public void UpdateHorizontalCoordinates(GeoCoordinates observerPosition, UniversalTime localTime)
	{
		// GetRotation uses these cached coordinates, so they stay stale until UpdateComponent
		// runs.
		horizontalCoordinates = celestialCoordinates.GetHorizontalCoordinates(localTime, observerPosition);
	}

	public MaterialPropertyBlock GetMaterialProperties()
	{
		MaterialPropertyBlock props = new MaterialPropertyBlock();

		props.AddColor("_LightColor", emissiveColor);
		props.AddFloat("_Intensity", brightness);
		
		return props;
	}
}
