/*
 * Draws a sky texture additively on the default sky object, rotated so that two chosen texture
 * positions line up with where two known celestial objects stand in the observer's sky.
 * UpdateComponent recomputes that rotation from the time and location, and DrawComponent applies
 * it on top of the base matrix. The shared material receives the texture and brightness on every
 * draw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DistantStarMap : SkyComponent
{
	override public int Queue { get { return 0; } }

	public Texture2D texture;

	/// <summary>
	/// These are texture fractions, not pixel counts. x becomes an angle around the vertical axis,
	/// 2π per unit and offset by 0.3, while y becomes a polar angle from straight up, π per unit.
	/// </summary>
	public Vector2 pixelPositionObject1 = new Vector2();
	public Vector2 pixelPositionObject2 = new Vector2();

	public CelestialCoordinates celestialPositionObject1;
	public CelestialCoordinates celestialPositionObject2;

	public float brightness;

	Quaternion rotation = Quaternion.identity;

	InstantMaterial skyMapMaterial = new InstantMaterial("RealisticSky/AdditiveSkyTexture");

	public override void DrawComponent (SkyRenderer skyRenderer, Camera cam, Matrix4x4 baseMatrix)
	{
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		Matrix4x4 matrix = baseMatrix * rotationMatrix;

		skyRenderer.DrawSkyObject(matrix, GetMaterial(), cam, null);
	}

	public override void UpdateComponent(SkyRenderer skyRenderer, GeoCoordinates observerLocation, UniversalTime localTime)
	{
		rotation = CalculateRotation(localTime, observerLocation);
	}

	/// <summary>
	/// The alignment works in two steps. First, the rotation carrying pixel 1 onto object 1 is
	/// applied. Then both rotated pixel 2 and object 2 are projected onto the plane perpendicular
	/// to object 1, and the sky is turned between those projections.
	/// </summary>
	Quaternion CalculateRotation (UniversalTime localTime, GeoCoordinates observerLocation)
	{
		double azimuth1, altitude1;
		double azimuth2, altitude2;

		celestialPositionObject1.GetHorizontalCoordinates(out azimuth1, out altitude1, localTime, observerLocation);
		celestialPositionObject2.GetHorizontalCoordinates(out azimuth2, out altitude2, localTime, observerLocation);

		Quaternion horizRotation1 = Quaternion.Euler(-(float)altitude1, (float)azimuth1, 0);
		Quaternion horizRotation2 = Quaternion.Euler(-(float)altitude2, (float)azimuth2, 0);
		
		Vector3 centerDirection1 = horizRotation1 * Vector3.forward;
		Vector3 centerDirection2 = horizRotation2 * Vector3.forward;

		// For example, x = 0.3 and y = 0.5 give x1 = 0 and y1 = π/2, which maps to
		// Vector3.forward.
		float x1 = (pixelPositionObject1.x - 0.3f) * 2 * Mathf.PI;
		float y1 = (pixelPositionObject1.y) * 1 * Mathf.PI;

		Vector3 pixelDirection1 = Vector3.zero;
		pixelDirection1 += Vector3.forward * Mathf.Cos(x1) * Mathf.Sin(y1);
		pixelDirection1 += Vector3.right * Mathf.Sin(x1) * Mathf.Sin(y1);
		pixelDirection1 += Vector3.up * Mathf.Cos(y1);
		pixelDirection1.Normalize();

		float x2 = (pixelPositionObject2.x - 0.3f) * 2 * Mathf.PI;
		float y2 = (pixelPositionObject2.y) * 1 * Mathf.PI;
		
		Vector3 pixelDirection2 = Vector3.zero;
		pixelDirection2 += Vector3.forward * Mathf.Cos(x2) * Mathf.Sin(y2);
		pixelDirection2 += Vector3.right * Mathf.Sin(x2) * Mathf.Sin(y2);
		pixelDirection2 += Vector3.up * Mathf.Cos(y2);
		pixelDirection2.Normalize();

		Quaternion alphaRotation1 = Quaternion.FromToRotation(pixelDirection1, centerDirection1);

		Vector3 centerDirection = centerDirection1;

		Vector3 pixelDirection = alphaRotation1 * pixelDirection2;

		// Each point is cast along the plane normal. GetPoint at that distance lands on the plane
		// from either side, so the Raycast results are not checked.
		Plane targetPlane = new Plane(centerDirection, Vector3.zero);

		Ray ray1 = new Ray(centerDirection2, targetPlane.normal);
		Ray ray2 = new Ray(pixelDirection, targetPlane.normal);

		float distance1;
		float distance2;

		targetPlane.Raycast(ray1, out distance1);
		targetPlane.Raycast(ray2, out distance2);

		Vector3 point1 = ray1.GetPoint(distance1);
		Vector3 point2 = ray2.GetPoint(distance2);

		// Both projected points lie in the plane, so this rotation turns about centerDirection and
		// leaves object 1 in place.
		Quaternion alphaRotation2 = Quaternion.FromToRotation(point2, point1);

		return alphaRotation2 * alphaRotation1;
	}

	Material GetMaterial()
	{
		// Returns null when the material is unavailable. Otherwise the one shared material is
		// tinted by brightness and given the texture.
		Material mat = skyMapMaterial.GetMaterial();

		if(mat == null)
			return null;

		mat.color = brightness * Color.white;
		mat.mainTexture = texture;

		return mat;
	}
}
