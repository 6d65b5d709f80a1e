/*
 * Renders atmospheric scattering as a sky dome, once for each near celestial body whose
 * lightsAtmosphere flag is set, and also evaluates the same scattering on the CPU for a single
 * view direction. DrawComponent picks one of four shader materials from the per-pixel and gamma
 * flags. It fills a property block with scattering constants derived from the public fields and
 * the light source, then has the SkyRenderer draw either the custom mesh or its default sky
 * object. GetLightColor rebuilds the same constants and integrates them with two samples, and
 * GetNormalizedLightColor scales that color so its grayscale becomes 1.
 */
using UnityEngine;

[RequireComponent(typeof(SkyRenderer))]
[RequireComponent(typeof(NearCelestialBodies))]
public class Atmosphere : SkyComponent
{
	/// <summary>
	/// Compared with the other components' Queue values in this document: 0 for the star map and
	/// 1000 for the stars.
	/// </summary>
	override public int Queue { get { return 3000; } }

	/// <summary>
	/// Radii and sea level are multiplied by 1000 before they reach the shader or the CPU path. The
	/// defaults give a shell 163 units thick before that scaling.
	/// </summary>
	public float	atmosphereRadius = 6530;
	public float	planetRadius = 6367;
	public float	seaLevel = 0;
	public float	averageDensityHeight = 0.3f;
	/// <summary>
	/// Passed on as exp(foggyness) - 1 and used as the asymmetry g of the Mie phase. The default
	/// -4.15 gives about -0.984.
	/// </summary>
	public float	foggyness = -4.15f;

	/// <summary>
	/// Each coefficient becomes base * 2^(value - 1). A value of 1 gives 0.0025 for Rayleigh, and
	/// the default 1.3 gives about 0.00308.
	/// </summary>
	public float	rayleighScattering = 1.3f;
	public float	mieScattering = 3.21f;

	/// <summary>
	/// Each component is multiplied by 0.001 and raised to the power -4. For example, 680 gives
	/// about 4.68 and 475 gives about 19.6, so the third channel scatters roughly four times more
	/// than the first.
	/// </summary>
	public Vector3 wavelength = new Vector3(680, 520, 475);

	public bool useGammaSpace = false;
	public bool renderPerPixel = false;

	public bool useCustomSkyDome = false;
	public Mesh customSkyDome = null;

	InstantMaterial atmosphereMaterial = new InstantMaterial("RealisticSky/Atmosphere");
	InstantMaterial atmospherePerPixelMaterial = new InstantMaterial("RealisticSky/AtmospherePerPixel");
	InstantMaterial atmosphereGammaMaterial = new InstantMaterial("RealisticSky/AtmosphereGamma");
	InstantMaterial atmospherePerPixelGammaMaterial = new InstantMaterial("RealisticSky/AtmospherePerPixelGamma");

	/// <summary>
	/// Both flags are read on every call, so toggling them at runtime switches shaders on the next
	/// draw.
	/// </summary>
	Material GetMaterial()
	{
		if(!renderPerPixel)
		{
			if(useGammaSpace)
				return atmosphereGammaMaterial.GetMaterial();

			return atmosphereMaterial.GetMaterial();
		}
		else
		{
			if(useGammaSpace)
				return atmospherePerPixelGammaMaterial.GetMaterial();

			return atmospherePerPixelMaterial.GetMaterial();
		}
	}

	MaterialPropertyBlock GetMaterialProperties(SkyRenderer skyRenderer, NearCelestialBody lightSource)
	{
		MaterialPropertyBlock props = new MaterialPropertyBlock();

		float _Kr	= 0.0025f * Mathf.Pow(2, rayleighScattering - 1);
		float _Km	= 0.0015f * Mathf.Pow(2, mieScattering - 1);

		// _LightDir is only set when the light has a transform. Otherwise the block carries no
		// light direction.
		if(lightSource.transform != null)
			props.AddVector("_LightDir", lightSource.GetRotation(skyRenderer) * Vector3.forward);
		
		props.AddVector("_InvWaveLength", new Vector3(
			Mathf.Pow(wavelength.x * 0.001f, -4), 
			Mathf.Pow(wavelength.y * 0.001f, -4), 
			Mathf.Pow(wavelength.z * 0.001f, -4)));
			
		props.AddFloat("_OuterRadius", atmosphereRadius * 1000f);
		props.AddFloat("_InnerRadius", planetRadius * 1000f);
		props.AddFloat("_SeaLevel", seaLevel * 1000f);

		props.AddFloat("_AvgDHeight", averageDensityHeight);
		props.AddFloat("_Foggyness", Mathf.Exp(foggyness) - 1f);
		props.AddColor("_LightColor", lightSource.emissiveLightColor);

		props.AddFloat("_KrELight", lightSource.atmosphereBrightness * _Kr);
		props.AddFloat("_KmELight", lightSource.atmosphereBrightness * _Km);

		props.AddFloat("_Kr4PI", 4 * Mathf.PI * _Kr);
		props.AddFloat("_Km4PI", 4 * Mathf.PI * _Km);

		return props;
	}

	public override void DrawComponent (SkyRenderer skyRenderer, Camera cam, Matrix4x4 matrix)
	{
		// Enlarges the dome by 1.9 on every axis before it is drawn.
		matrix = matrix * Matrix4x4.Scale(Vector3.one * 1.9f);

		NearCelestialBodies lights = skyRenderer.GetSkyComponent<NearCelestialBodies>();

		// Nothing is drawn when the renderer has no NearCelestialBodies component.
		if(lights == null)
			return;

		foreach(NearCelestialBody lightSource in lights.NearCelestialBodiesInternal)
		{
			if(lightSource.lightsAtmosphere)
			{
				// The implicit bool test on the mesh also rejects a destroyed Unity object, which
				// the null comparison alone would let through.
				if(useCustomSkyDome && customSkyDome != null && customSkyDome)
					skyRenderer.DrawSkyObject(customSkyDome, matrix, GetMaterial(), cam, GetMaterialProperties(skyRenderer, lightSource));
				else
					skyRenderer.DrawSkyObject(matrix, GetMaterial(), cam, GetMaterialProperties(skyRenderer, lightSource));
			}
		}
	}

	/// <summary>
	/// Adds the color for the given direction to 1000 times the color for a direction tilted upward
	/// by 0.5, then divides by grayscale. The result keeps only the hue at grayscale 1, while black
	/// stays black.
	/// </summary>
	public Color GetNormalizedLightColor(SkyRenderer skyRenderer, NearCelestialBody lightSource, Vector3 viewDir, Camera currentCamera)
	{
		Color col = GetLightColor(skyRenderer, lightSource, viewDir, currentCamera);
		col += GetLightColor(skyRenderer, lightSource, (viewDir + Vector3.up * 0.5f).normalized, currentCamera) * 1000;

		if(col.grayscale > 0)
			col /= col.grayscale;

		return col;
	}

	/// <summary>
	/// Polynomial fit in x = 1 - c, scaled by averageDensityHeight, where c is a cosine. For c = 1
	/// it gives about 0.997 * averageDensityHeight.
	/// </summary>
	float ExpScale (float c)
	{
		float x = 1 - c;    
		return averageDensityHeight * Mathf.Exp(-0.00287f + x*(0.459f + x*(3.83f + x*(-6.80f + x*5.25f))));
	}

	public Color GetLightColor(SkyRenderer skyRenderer, NearCelestialBody lightSource, Vector3 viewDir, Camera currentCamera)
	{
		float fOuterRadius = atmosphereRadius * 1000f;
		float fInnerRadius = planetRadius * 1000f;
		float fSeaLevel = seaLevel * 1000f;
		float fFogginess = Mathf.Exp(foggyness) - 1f;

		// Two integration steps only; the shader path may sample differently.
		int sampleCount = 2;
		float _Kr	= 0.0025f * Mathf.Pow(2, rayleighScattering - 1);
		float _Km	= 0.0015f * Mathf.Pow(2, mieScattering - 1);

		Vector3 _InvWaveLength = new Vector3(
			Mathf.Pow(wavelength.x * 0.001f, -4), 
			Mathf.Pow(wavelength.y * 0.001f, -4), 
			Mathf.Pow(wavelength.z * 0.001f, -4));

		Vector3 vSunDir = lightSource.GetRotation(skyRenderer) * Vector3.forward;

		viewDir = viewDir.normalized;

		float fScale = fOuterRadius - fInnerRadius;
		float fInvScale = 1.0f / fScale;
		float fInvScaleDivScaleDepth = fInvScale / averageDensityHeight;

		float sampleLength;
		{
			// Solves |(0, r, 0) + t*viewDir| = R for t, the distance from the top of the inner
			// sphere to the outer shell. With viewDir straight up it gives R - r, which is 163000
			// with the defaults. A horizontal viewDir gives sqrt(R² - r²).
			float A = viewDir.x * viewDir.x + viewDir.z * viewDir.z;
			float B = viewDir.y * viewDir.y;
			float r2 = fInnerRadius * fInnerRadius;
			float R2 = fOuterRadius * fOuterRadius;
			float Bottom = (-fInnerRadius*viewDir.y + Mathf.Sqrt(A*R2 - A*r2 + B*R2));

			sampleLength = Bottom / (A + B);
		}

		// The exit point is lifted by the sea level. Its length becomes the path length, and
		// vStart keeps only its direction.
		Vector3 vStart = viewDir * sampleLength;
		vStart.y += fSeaLevel;

		float height = vStart.magnitude;
		vStart /= height;

		// Grows exponentially with the camera's height above sea level.
		float fStartDepth = Mathf.Exp(fInvScaleDivScaleDepth * (currentCamera.transform.position.y - fSeaLevel));
		float fStartAngle = fStartDepth * ExpScale(vStart.y);

		float fSampleLength = height / sampleCount;
		float fScaledLength = fSampleLength * fInvScale;
		Vector3 vSample = vStart * fSampleLength;

		// The first sample sits half a step along the path and is offset by the inner radius, so
		// each magnitude is a radius from the planet centre.
		Vector3 vSampleScaled = vSample * 0.5f;
		vSampleScaled.y += fInnerRadius;

		Vector3 result = Vector3.zero;

		for(int i = 0; i < sampleCount; i++)
		{
			float fHeight = vSampleScaled.magnitude;
			float fDepth = Mathf.Exp(fInvScaleDivScaleDepth * (fInnerRadius - fHeight));
			// Both cosines are taken against the sample position: one uses the sun direction and
			// the other uses the path direction.
			float fCameraAngle = Vector3.Dot(vSunDir, vSampleScaled) / fHeight;
			float fLightAngle = Vector3.Dot(vStart, vSampleScaled) / fHeight;

			float fScatter = fStartAngle + fDepth * (ExpScale(fCameraAngle) - ExpScale(fLightAngle));
			// Per channel, exp(-scatter * 4π(Kr/λ⁴ + Km)), combining Rayleigh and Mie extinction.
			Vector3 vAttenuate = (_InvWaveLength * _Kr + Vector3.one * _Km) * 4f * Mathf.PI;
			vAttenuate.x = Mathf.Exp(-fScatter * vAttenuate.x);
			vAttenuate.y = Mathf.Exp(-fScatter * vAttenuate.y);
			vAttenuate.z = Mathf.Exp(-fScatter * vAttenuate.z);

			// Each sample is weighted by its density and the scaled step length, then the sample
			// position advances one full step.
			result += vAttenuate * (fDepth * fScaledLength);
			vSampleScaled += vSample;
		}

		// The direction is reversed for the phase functions and for the cutoff below.
		viewDir = -viewDir;

		float g2 = fFogginess * fFogginess;

		Vector3 col2Outer = Vector3.Scale(result, _InvWaveLength) * lightSource.atmosphereBrightness * _Kr;
		Vector3 col3Inner = result * lightSource.atmosphereBrightness * _Km;

		col2Outer.x = col2Outer.x * lightSource.emissiveLightColor.r;
		col2Outer.y = col2Outer.y * lightSource.emissiveLightColor.g;
		col2Outer.z = col2Outer.z * lightSource.emissiveLightColor.b;

		col3Inner.x = col3Inner.x * lightSource.emissiveLightColor.r;
		col3Inner.y = col3Inner.y * lightSource.emissiveLightColor.g;
		col3Inner.z = col3Inner.z * lightSource.emissiveLightColor.b;

		// Returns black once the reversed direction climbs above y = 0.875, about 61°, meaning the
		// original view points steeply downward.
		if(viewDir.y > 0.875f)
			return Color.black;

		float fCos = Vector3.Dot(vSunDir, viewDir);
		// Cornette–Shanks phase with g = fFogginess; Rayleigh uses 0.75(1 + cos²).
		float fMiePhase = 1.5f * ((1.0f - g2) / (2.0f + g2)) * (1.0f + fCos*fCos) / Mathf.Pow(Mathf.Abs(1.0f + g2 - 2.0f*fFogginess*fCos), 1.5f);
		float fRayleighPhase = 0.75f * (1.0f + fCos*fCos);

		Vector3 col = fRayleighPhase * col2Outer + fMiePhase * col3Inner;

		return new Color(col.x, col.y, col.z, 1);
	}
}
