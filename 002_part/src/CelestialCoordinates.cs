/*
 * Holds a serializable pair of angles whose meaning depends on coordinateSystem, and turns them
 * into a horizontal direction for an observer. GetHorizontalCoordinates picks a path by system:
 * horizontal values pass through, equatorial ones go through AstronomicUtilities once, and
 * ecliptic ones are made equatorial first. GetRotation then turns azimuth and elevation into a
 * Unity rotation, and HorizontalCoordinates fixes the system to Horizontal.
 */
using System;
using UnityEngine;

[Serializable]
public class CelestialCoordinates {

    public enum CoordinateSystem {
        Ecliptic, Equatorial, Horizontal
    }

    public float coordinateA;
    public float coordinateB;
    /// <summary>
    /// The named properties alias the same two fields, so setting EclipticLongitude also changes
    /// RightAscension; which pair is meant depends only on coordinateSystem.
    /// </summary>
    public float RightAscension { get { return coordinateA; } set { coordinateA = value; } }
    public float Declination { get { return coordinateB; } set { coordinateB = value; } }
    public float EclipticLongitude { get { return coordinateA; } set { coordinateA = value; } }
    public float EclipticLatitude { get { return coordinateB; } set { coordinateB = value; } }

    public CoordinateSystem coordinateSystem = CoordinateSystem.Equatorial;

    public CelestialCoordinates() {
        coordinateA = 0;
        coordinateB = 0;
        coordinateSystem = CoordinateSystem.Equatorial;
    }

    public CelestialCoordinates(float coordinateA, float coordinateB, CoordinateSystem cSystem) {
        this.coordinateA = coordinateA;
        this.coordinateB = coordinateB;
        coordinateSystem = cSystem;
    }

    public HorizontalCoordinates GetHorizontalCoordinates(UniversalTime localTime, GeoCoordinates geoCoordinates) {
        double azimuth, elevation;
        GetHorizontalCoordinates(out azimuth, out elevation, localTime, geoCoordinates);

        return new HorizontalCoordinates((float)azimuth, (float)elevation);
    }

    public void GetHorizontalCoordinates(out double azimuth, out double elevation, UniversalTime localTime, GeoCoordinates geoCoordinates) {
        // Turns the local Julian day into UTC by subtracting the whole-hour zone as a fraction of
        // a day, e.g. zone 3 removes 0.125 day.
        double julianDayUTC = localTime.JulianDays - geoCoordinates.timeZone / 24f;

        switch (coordinateSystem) {
            case CoordinateSystem.Horizontal:
                azimuth = coordinateA;
                elevation = coordinateB;
                break;
            case CoordinateSystem.Equatorial:
                AstronomicUtilities.ConvertEquatorialToHorizontal(out azimuth, out elevation, RightAscension, Declination, julianDayUTC, localTime.HoursPastMidnight, geoCoordinates);
                break;
            case CoordinateSystem.Ecliptic:
                double rightAscension, declination;
                // The obliquity is fixed at 23.44 degrees and does not vary with the date.
                AstronomicUtilities.ConvertEclipticToEquatorial(out rightAscension, out declination, EclipticLongitude, EclipticLatitude, 23.44f);
                AstronomicUtilities.ConvertEquatorialToHorizontal(out azimuth, out elevation, rightAscension, declination, julianDayUTC, localTime.HoursPastMidnight, geoCoordinates);
                break;
            // Reached only for a value outside the three names; out parameters must be assigned on
            // every path, so the raw fields are passed through.
            default:
                azimuth = coordinateA;
                elevation = coordinateB;
                break;
        }
    }

    public Quaternion GetRotation(GeoCoordinates observerLocation, UniversalTime localTime) {
        double azimuth, elevation;
        GetHorizontalCoordinates(out azimuth, out elevation, localTime, observerLocation);

        // Elevation is negated because a positive X angle in Quaternion.Euler tilts the forward
        // axis down; azimuth becomes the yaw about the up axis.
        return Quaternion.Euler(-(float)elevation, (float)azimuth, 0);
    }
}
/// <summary>
/// Stores Azimuth and Elevation in degrees.
/// </summary>
[Serializable]
public class HorizontalCoordinates : CelestialCoordinates {

    public float Azimuth { get { return coordinateA; } set { coordinateA = value; } }
    public float Elevation { get { return coordinateB; } set { coordinateB = value; } }
    public HorizontalCoordinates(float azimuth, float elevation)
        : base(azimuth, elevation, CelestialCoordinates.CoordinateSystem.Horizontal) {
    }
}
