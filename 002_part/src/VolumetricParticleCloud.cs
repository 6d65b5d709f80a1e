/*
 * Shades a world-space particle system as a volumetric cloud lit by one light. Each LateUpdate
 * bins particle alpha into a resolution³ density grid spanning the particles' bounding box. When a
 * light is set, it marches from each point of a (resolution+1)³ lattice toward the light through
 * this cloud's grid, and optionally through nearby registered clouds, to add up optical depth.
 * Each particle then takes the light color times exp(-depth), trilinearly interpolated from that
 * lattice, and is written back. Enabled instances share the static sceneClouds list, which lets
 * each cloud read the others' grids, bounds and resolution.
 */
using UnityEngine;
using System.Collections.Generic;

public class VolumetricParticleCloud : MonoBehaviour
{
	public Light illuminatingLight;

	/// <summary>
	/// Voxels per axis of the density grid; the illumination lattice has one more point per axis.
	/// </summary>
	public int resolution;
	/// <summary>
	/// Multiplies this cloud's density samples when it occludes any cloud, including itself.
	/// </summary>
	public float density;
	/// <summary>
	/// Number of march steps across an occluder's diagonal, raised to at least 1 before use.
	/// </summary>
	public int iterations;

	public bool raycastOtherClouds;

	float[,,] densityArray;
	float[,,] illuminationArray;

	ParticleSystem.Particle[] particles;

	public Vector3 minPosition = Vector3.zero;
	public Vector3 maxPosition = Vector3.zero;

	public Vector3 center = Vector3.zero;
	public Vector3 size = Vector3.one;

	/// <summary>
	/// Scratch planes reused by IntersectRayAABB for every ray.
	/// </summary>
	Plane[] planes = new Plane[6];

	void LateUpdate ()
	{
		// Particle positions are compared with world-space bounds and the light, so local
		// simulation is switched to world.
		if(GetComponent<ParticleSystem>().simulationSpace == ParticleSystemSimulationSpace.Local)
		{
			Debug.LogWarning("VolumetricParticleCloud can only be used with ParticleSystems that are simulated in WorldSpace! Simulation-Space has been changed to WorldSpace.", gameObject);
			GetComponent<ParticleSystem>().simulationSpace = ParticleSystemSimulationSpace.World;
		}

		if(!sceneClouds.Contains(this))
		{
			sceneClouds.Add(this);
		}

		int particleCount = GetComponent<ParticleSystem>().particleCount;

		// The buffer only grows, so it is never smaller than the live particle count.
		if(particles == null)
		{
			particles = new ParticleSystem.Particle[particleCount];
		}

		if(particles.Length < particleCount)
		{
			particles = new ParticleSystem.Particle[particleCount];
		}

		GetComponent<ParticleSystem>().GetParticles(particles);

		UpdateVoxelDensity(particles);

		// Without a light, the density grid is still rebuilt so other clouds can sample it, but
		// colors are left untouched.
		if(illuminatingLight == null)
			return;

		UpdateIntegratedDensity();
			
		UpdateParticlesColor(particles);

		GetComponent<ParticleSystem>().SetParticles(particles, particleCount);
	}

	void UpdateParticlesColor (ParticleSystem.Particle[] particles)
	{
		int particleCount = GetComponent<ParticleSystem>().particleCount;

		// Maps the bounding box onto 0..resolution, matching the lattice points min +
		// size*k/resolution used by UpdateIntegratedDensityForCloud.
		Vector3 illuminationScale = Vector3.one;
		illuminationScale.x = illuminationScale.x / Mathf.Max(this.size.x, 0.0001f);
		illuminationScale.y = illuminationScale.y / Mathf.Max(this.size.y, 0.0001f);
		illuminationScale.z = illuminationScale.z / Mathf.Max(this.size.z, 0.0001f);
		illuminationScale *= resolution;

		int arrayLimit = resolution;

		float delta = Time.deltaTime * 10;

		for(int i = 0; i < particleCount; i++)
		{
			Vector3 position = particles[i].position - minPosition;
			position.Scale(illuminationScale);

			int nearX = (int)position.x;
			int farX;
			int nearY = (int)position.y;
			int farY;
			int nearZ = (int)position.z;
			int farZ;

			// An exact integer is treated as the far corner of the cell below, and indices are
			// clamped to the lattice. For example, 2.3 uses corners 2 and 3, while 2.0 uses 1 and
			// 2 with full weight on 2.
			if(position.x > nearX)
			{
				farX = nearX + 1;
			}
			else
			{
				farX = nearX;
				nearX--;
			}

			if(position.y > nearY)
			{
				farY = nearY + 1;
			}
			else
			{
				farY = nearY;
				nearY--;
			}

			if(position.z > nearZ)
			{
				farZ = nearZ + 1;
			}
			else
			{
				farZ = nearZ;
				nearZ--;
			}

			if(nearX < 0)
				nearX = 0;
			if(nearY < 0)
				nearY = 0;
			if(nearZ < 0)
				nearZ = 0;

			if(farX > arrayLimit)
				farX = arrayLimit;
			if(farY > arrayLimit)
				farY = arrayLimit;
			if(farZ > arrayLimit)
				farZ = arrayLimit;

			float d000 = illuminationArray[nearX, nearY, nearZ];
			float d001 = illuminationArray[nearX, nearY, farZ];
			float d010 = illuminationArray[nearX, farY, nearZ];
			float d011 = illuminationArray[nearX, farY, farZ];

			float d100 = illuminationArray[farX, nearY, nearZ];
			float d101 = illuminationArray[farX, nearY, farZ];
			float d110 = illuminationArray[farX, farY, nearZ];
			float d111 = illuminationArray[farX, farY, farZ];

			// Fractions are taken after clamping, so a position below the box ends up weighting
			// index 0 only.
			float fractX = position.x - nearX;
			float fractY = position.y - nearY;
			float fractZ = position.z - nearZ;

			float oneMinusFractX = 1 - fractX;
			float oneMinusFractY = 1 - fractY;
			float oneMinusFractZ = 1 - fractZ;

			float d00 = d000 * oneMinusFractX + d100 * fractX;
			float d01 = d010 * oneMinusFractX + d110 * fractX;
			float d10 = d001 * oneMinusFractX + d101 * fractX;
			float d11 = d011 * oneMinusFractX + d111 * fractX;

			float d0 = d00 * oneMinusFractY + d01 * fractY;
			float d1 = d10 * oneMinusFractY + d11 * fractY;

			float distance = d0 * oneMinusFractZ + d1 * fractZ;

			Color midColor = illuminatingLight.color * illuminatingLight.intensity;
			
			Color originalColor = particles[i].color;

			midColor *= Mathf.Clamp01(Mathf.Exp(-distance));

			// Particle lifetime counts down, so this is the fraction of life elapsed. For example,
			// startLifetime 5 with 4.6 left gives 0.08, and the color snaps. Later in life the
			// color eases toward the target at deltaTime * 10 per frame.
			if((particles[i].startLifetime - particles[i].lifetime) / particles[i].startLifetime < 0.1f)
			{
				originalColor = midColor;
			}
			else
				originalColor = Color.Lerp(originalColor, midColor, delta);

			// The particle color's alpha is 0..255, so it is rescaled to keep the original opacity
			// through the Lerp.
			originalColor.a = particles[i].color.a / 255f;

			particles[i].color = originalColor;
		}
	}

	void UpdateVoxelDensity (ParticleSystem.Particle[] particles)
	{
		int particleCount = GetComponent<ParticleSystem>().particleCount;

		// Bounds restart from infinities each frame so the first particle sets both corners.
		this.minPosition = Vector3.one * float.PositiveInfinity;
		this.maxPosition = Vector3.one * float.NegativeInfinity;

		for(int i = 0; i < particleCount; i++)
		{
			Vector3 position = particles[i].position;
			this.minPosition = Vector3.Min(this.minPosition, position);
			this.maxPosition = Vector3.Max(this.maxPosition, position);
		}

		this.size = this.maxPosition - this.minPosition;
		this.center = this.minPosition + this.size * 0.5f;

		if(densityArray == null)
		{
			densityArray = new float[resolution, resolution, resolution];
		}
		else if(densityArray.GetLength(0) != resolution 
		&& 		densityArray.GetLength(1) != resolution
		&& 		densityArray.GetLength(2) != resolution)
		{
			densityArray = new float[resolution, resolution, resolution];
		}

		for(int x = 0; x < resolution; x++)
		{
			for(int y = 0; y < resolution; y++)
			{
				for(int z = 0; z < resolution; z++)
				{
					densityArray[x,y,z] = 0;
				}
			}
		}

		// A flat cloud or a single particle has no extent along an axis; a tiny one keeps the scale finite.
		Vector3 densityScale = new Vector3(1f / Mathf.Max(size.x, 0.0001f), 1f / Mathf.Max(size.y, 0.0001f), 1f / Mathf.Max(size.z, 0.0001f));
		// A fully opaque particle adds resolution² / particleCount. For example, 200 particles at
		// resolution 10 add 0.5 each.
		float alphaMult = 1f / particleCount / 255f * resolution * resolution;

		// Scaling by resolution - 1 puts the maximum corner exactly on the last index, and
		// truncation assigns each particle to a voxel.
		densityScale *= (resolution - 1);

		for(int i = 0; i < particleCount; i++)
		{
			Vector3 position = particles[i].position - minPosition;
			position.Scale(densityScale);

			int x = (int)position.x;
			int y = (int)position.y;
			int z = (int)position.z;

			densityArray[x,y,z] += particles[i].color.a * alphaMult;
		}
	}

	void UpdateIntegratedDensity()
	{
		// This local shadows the field and is the lattice size, one larger than the density grid.
		int resolution = this.resolution + 1;

		if(illuminationArray == null)
		{
			illuminationArray = new float[resolution, resolution, resolution];
		}
		else if(illuminationArray.GetLength(0) != resolution 
		&& 		illuminationArray.GetLength(1) != resolution
		&& 		illuminationArray.GetLength(2) != resolution)
		{
			illuminationArray = new float[resolution, resolution, resolution];
		}

		for(int x = 0; x <= this.resolution; x++)
		{
			for(int y = 0; y <= this.resolution; y++)
			{
				for(int z = 0; z <= this.resolution; z++)
				{
					illuminationArray[x,y,z] = 0;
				}
			}
		}

		if(raycastOtherClouds)
		{
			// remove null clouds

			List<VolumetricParticleCloud> removeList = null;

			foreach(VolumetricParticleCloud cloud in sceneClouds)
			{
				// The implicit bool test catches clouds destroyed without OnDisable removing them.
				if(!cloud)
				{
					if(removeList == null)
						removeList = new List<VolumetricParticleCloud>();

					removeList.Add(cloud);

					Debug.Log("Romvoei");
				}
			}

			if(removeList != null)
			{
				foreach(VolumetricParticleCloud cloud in removeList)
				{
					sceneClouds.Remove(cloud);
				}
			}

			// The cloud always self-shadows first. Other clouds then add to the same lattice.
			UpdateIntegratedDensityForCloud(this);

			foreach (VolumetricParticleCloud cloud in sceneClouds)
			{
				if(cloud == this)
					continue;

				// A directional light has no position; its light comes along -forward.
				Vector3 lightPosition = illuminatingLight.type == LightType.Directional ? this.center - illuminatingLight.transform.forward * Vector3.Distance(this.center, cloud.center) : illuminatingLight.transform.position;
				// Skips another cloud whose centre lies farther from the segment between this
				// centre and the light than 0.75 times the two diagonals combined.
				if(DistancePointLine(this.center, lightPosition, cloud.center) > (cloud.size.magnitude + this.size.magnitude) * 0.75f)
					continue;

				UpdateIntegratedDensityForCloud(cloud);
			}
		}
		else
			UpdateIntegratedDensityForCloud(this);
	}

	/// <summary>
	/// For every lattice point, casts a ray toward the light and steps through the occluder's box.
	/// At each step it adds the voxel density times occluder.density / iterations. The step is the
	/// occluder diagonal divided by iterations, so a full crossing takes about iterations steps.
	/// </summary>
	void UpdateIntegratedDensityForCloud (VolumetricParticleCloud occludingCloud)
	{
		iterations = Mathf.Max(iterations, 1);

		float iterationDistance = occludingCloud.size.magnitude / iterations;
		float distanceScaleFactor = 1.0f / iterations;
		float voxelResolutionFactor = 1.0f / this.resolution;

		Vector3 sourcePosition = Vector3.zero;
		
		Vector3 inverseSize = new Vector3(1f / occludingCloud.size.x, 1f / occludingCloud.size.y, 1f / occludingCloud.size.z);

		// A directional light uses one direction for all points, while other lights get a
		// per-point direction toward their position.
		Vector3 lightForward = -illuminatingLight.transform.forward;

		for(int x = 0; x <= this.resolution; x++)
		{
			sourcePosition.x = Mathf.Lerp(this.minPosition.x, this.maxPosition.x, x * voxelResolutionFactor);
			for(int y = 0; y <= this.resolution; y++)
			{
				sourcePosition.y = Mathf.Lerp(this.minPosition.y, this.maxPosition.y, y * voxelResolutionFactor);
				for(int z = 0; z <= this.resolution; z++)
				{
					sourcePosition.z = Mathf.Lerp(this.minPosition.z, this.maxPosition.z, z * voxelResolutionFactor);

					if(illuminatingLight.type != LightType.Directional)
					{
						lightForward = illuminatingLight.transform.position - sourcePosition;
					}

					Ray ray = new Ray(sourcePosition, lightForward);

					float near, far;
					int intersections = IntersectRayAABB(occludingCloud.center, occludingCloud.size, ray, out near, out far);
	
					// No face hit in front of the start means the ray misses the box.
					if(intersections == 0)
						continue;

					// in case we did not enter the cube, simulate that we entered at the starting position
					if(intersections == 1)
					{
						far = near;
						near = 0;
					}

					for(float dt = near; dt < far; dt += iterationDistance)
					{
						Vector3 pos = ray.GetPoint(dt);
						
						Vector3 scaledPosition = pos - occludingCloud.minPosition;

						scaledPosition.x = scaledPosition.x * inverseSize.x;
						scaledPosition.y = scaledPosition.y * inverseSize.y;
						scaledPosition.z = scaledPosition.z * inverseSize.z;

						scaledPosition *= (occludingCloud.resolution - 1);

						// Samples are rounded to the nearest voxel, and those outside the
						// occluder's grid are dropped.
						int cx = Mathf.RoundToInt(scaledPosition.x);
						int cy = Mathf.RoundToInt(scaledPosition.y);
						int cz = Mathf.RoundToInt(scaledPosition.z);

						if(cx >= occludingCloud.resolution || cx < 0)
							continue;
						if(cy >= occludingCloud.resolution || cy < 0)
							continue;
						if(cz >= occludingCloud.resolution || cz < 0)
							continue;

						illuminationArray[x,y,z] += occludingCloud.densityArray[cx,cy,cz] * occludingCloud.density * distanceScaleFactor;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the centre of cell (x, y, z) when the box is split into resolution + 1 cells per
	/// axis. For example, resolution 3 and x = 0 give min + 0.125 * size on x.
	/// </summary>
	Vector3 GetLocalCenterByIndex(int x, int y, int z)
	{
		float tmp = 1f / (resolution + 1);
		
		return minPosition + Vector3.Scale(size, new Vector3((x + 0.5f) * tmp, (y + 0.5f) * tmp, (z + 0.5f) * tmp));
	}

	/// <summary>
	/// Distance from vPoint to the segment vA–vB, clamped to the segment's ends.
	/// </summary>
	float DistancePointLine(Vector3 vA, Vector3 vB, Vector3 vPoint)
	{
		// Vector3 from line start to point.
		var v = vPoint - vA;
		// Vector3 from start of line to the end of the line.
		var u = vB - vA;
		var d1 = Vector3.Dot(v, u);
		if (d1 <= 0f)
			return v.magnitude;
		// If the projection on to the line is bigger than the line then return the distance between the point and the end.
		var du = Vector3.Dot(u, u);
		if (du <= d1)
			return Vector3.Distance(vB, vPoint);
		// Else find the coordinates of the projection on to the line then return the distance between that point and the original vector3.
		return Vector3.Distance(vPoint, vA + u * (d1 / du));
	}

	/// <summary>
	/// Tests the six face planes, keeping hits that lie inside the box at a positive distance. It
	/// stops at two hits and returns them ordered near to far; a single hit means the ray started
	/// inside.
	/// </summary>
	int IntersectRayAABB(Vector3 center, Vector3 size, Ray ray, out float p1, out float p2)
	{
		p1 = 0;
		p2 = 0;

		Bounds box = new Bounds(center, size);

		// Halved only after the Bounds is built from the full size, because the planes sit at
		// half-extents from the centre.
		size *= 0.5f;

		planes[0] = new Plane(Vector3.right, center + new Vector3(size.x, 0, 0));
		planes[1] = new Plane(Vector3.left, center - new Vector3(size.x, 0, 0));
		planes[2] = new Plane(Vector3.up, center + new Vector3(0, size.y, 0));
		planes[3] = new Plane(Vector3.down, center - new Vector3(0, size.y, 0));
		planes[4] = new Plane(Vector3.forward, center + new Vector3(0, 0, size.z));
		planes[5] = new Plane(Vector3.back, center - new Vector3(0, 0, size.z));

		int intersections = 0;

		for(int i = 0; i < 6; i++)
		{
			float d;

			if(!planes[i].Raycast(ray, out d))
				continue;

			if(!box.Contains(ray.GetPoint(d)))
				continue;

			// ignore intersection exactly on line start
			if(d <= 0)
				continue;

			intersections++;

			if(intersections == 1)
				p1 = d;
			else
			{
				p2 = d;

				if(p2 < p1)
				{
					float h = p1;
					p1 = p2;
					p2 = h;
				}

				break;
			}
		}

		return intersections;
	}

	void OnDisable ()
	{
		// LateUpdate registers the cloud again once it is re-enabled.
		sceneClouds.Remove(this);
	}

	void OnDrawGizmosSelected ()
	{

		// Runs the full update in the editor so the drawn box reflects the current particles.
		LateUpdate();
		
		Gizmos.color = new Color(1, 1, 1, 0.4f);

		Gizmos.DrawWireCube((this.minPosition + this.maxPosition) *0.5f, size);
	}

	/// <summary>
	/// Static registry shared by every instance; UpdateIntegratedDensity removes destroyed entries
	/// from it.
	/// </summary>
	public static List<VolumetricParticleCloud> sceneClouds = new List<VolumetricParticleCloud>();
}
