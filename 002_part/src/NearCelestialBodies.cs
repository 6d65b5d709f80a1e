/*
 * Renders a list of near celestial bodies as one sky component at queue 2000. UpdateComponent
 * rebuilds a working copy of the public list, moves each body, orders them farthest first and
 * updates each body's subcomponents. DrawComponent then draws in that order, so it shows nothing
 * until an update has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NearCelestialBodies : SkyComponent {
    public List<NearCelestialBody> nearCelestialBodies = new List<NearCelestialBody>();
    private List<NearCelestialBody> nearCelestialBodiesInternal = new List<NearCelestialBody>();
    public System.Collections.IEnumerable NearCelestialBodiesInternal
    {
        get { return nearCelestialBodiesInternal; }
    }

    private InstantMaterial celestialBodyBlackBase = new InstantMaterial("RealisticSky/CelestialBodyBlackBase");

    public override int Queue {
        get { return 2000; }
    }

    public override void UpdateComponent(SkyRenderer skyRenderer, GeoCoordinates observerLocation, UniversalTime localTime) {
        nearCelestialBodiesInternal.Clear();
        nearCelestialBodiesInternal.AddRange(nearCelestialBodies);
        // Drops entries that test false, such as empty list slots, so the loops below need no null
        // checks.
        nearCelestialBodiesInternal.RemoveAll(obj => !obj);

        foreach (NearCelestialBody ncb in nearCelestialBodiesInternal) {
            ncb.UpdatePosition(localTime, observerLocation);
        }

        // Descending distance: bodies at 5, 1 and 3 become 5, 3, 1, so nearer bodies are drawn
        // after farther ones; positions are updated first because the sort reads distance.
        nearCelestialBodiesInternal.Sort((x, y) => x.distance == y.distance ? 0 : x.distance > y.distance ? -1 : 1);

        foreach (NearCelestialBody ncb in nearCelestialBodiesInternal) {
            foreach (NearCelestialBodyComponent component in ncb.SubComponents) {
                component.UpdateComponent(skyRenderer, ncb, observerLocation, localTime);
            }
        }
    }

    public override void DrawComponent(SkyRenderer skyRenderer, Camera cam, Matrix4x4 matrix) {
        foreach (NearCelestialBody celestialBodyOut in nearCelestialBodiesInternal) {
            Matrix4x4 celestialBodyMatrixOut = celestialBodyOut.GetMatrix(matrix, cam, skyRenderer);
            Material matOut = celestialBodyOut.GetMaterial();
            skyRenderer.DrawSkyObject(celestialBodyMatrixOut, celestialBodyBlackBase, cam, null);
            skyRenderer.DrawSkyObject(celestialBodyMatrixOut, matOut, cam, celestialBodyOut.GetEmissiveMaterialProperties());
            // A non-emitting body gets one extra pass per light-emitting body, e.g. a moon with
            // two emitters is drawn four times in all: base, emissive and two lit passes.
            if (!celestialBodyOut.emitsLight) {
                foreach (NearCelestialBody celestialBodyIn in nearCelestialBodiesInternal) {
                    if (celestialBodyIn.emitsLight) {
                        skyRenderer.DrawSkyObject(celestialBodyMatrixOut, matOut, cam,
                            celestialBodyOut.GetIlluminatedMaterialProperties(skyRenderer, celestialBodyIn));
                    }
                }
            }
        }
    }
}
