/*
 * Converts sky positions between coordinate systems with static helpers: ecliptic to equatorial
 * for a given obliquity, and equatorial to horizontal for an observer's place and local clock
 * time. Angles go in and come out in degrees and are turned into radians only for the
 * trigonometric calls.
 */
using System;
using UnityEngine;

public class AstronomicUtilities {
    const double deg2Rad = Math.PI / 180.0;
    const double rad2Deg = 180.0 / Math.PI;

    public static void ConvertEquatorialToHorizontal(out double azimuth, out double elevation, double rightAscension, double declination, double julianDayUTC, double hoursAfterMidnight, GeoCoordinates geoCoordinates) {
        double hourAngleInDegrees;

        double latitudeInRadians = geoCoordinates.latitude * deg2Rad;
        double daysSince2000 = julianDayUTC - 2451545.0;

        // Local hours minus the zone offset give universal hours, e.g. 14.5 local in zone 2 gives
        // 12.5; the result is not wrapped into 0..24.
        double UT = hoursAfterMidnight - geoCoordinates.timeZone;

        double siderealTimeInDegrees = 100.46 + 0.985647 * daysSince2000 + geoCoordinates.longitude + 15 * UT;

        hourAngleInDegrees = siderealTimeInDegrees - rightAscension;
        if (hourAngleInDegrees < 0)
            hourAngleInDegrees += 360;

        declination = declination * deg2Rad;

        double sinDelta, sinLatitude, cosLatitude, cosE, cosHourAngle;

        sinDelta = Math.Sin(declination);
        sinLatitude = Math.Sin(latitudeInRadians);
        cosLatitude = Math.Cos(latitudeInRadians);
        cosHourAngle = Math.Cos(hourAngleInDegrees * deg2Rad);

        double sinElevation = sinDelta * sinLatitude + Math.Cos(declination) * cosLatitude * cosHourAngle;

        elevation = Math.Asin(sinElevation);
        cosE = Math.Cos(elevation);

        double cosAzimuth = (sinDelta - Math.Sin(elevation) * sinLatitude) / (cosE * cosLatitude);
        double azimuthInRadians = Math.Acos(cosAzimuth);
        double azimuthInDegrees = azimuthInRadians * rad2Deg;

        // A negative sine of the hour angle puts the object east of the meridian, where the acos
        // result of 0..180 is kept; otherwise it is mirrored into 180..360.
        if ((Math.Sin(hourAngleInDegrees * deg2Rad)) < 0)
            azimuth = azimuthInDegrees;
        else
            azimuth = 360 - azimuthInDegrees;

        elevation = elevation * rad2Deg;
    }

    public static void ConvertEclipticToEquatorial(out double rightAscension, out double declination, double eclipticLongitude, double eclipticLatitude, double eclipticObliquity) {
        double eclLonInRad = eclipticLongitude * deg2Rad;
        double eclLatInRad = eclipticLatitude * deg2Rad;
        double eclObl = eclipticObliquity * deg2Rad;

        declination = Math.Asin(Math.Sin(eclLatInRad) * Math.Cos(eclObl) + Math.Cos(eclLatInRad) * Math.Sin(eclObl) * Math.Sin(eclLonInRad)) * rad2Deg;
        // Atan2 keeps the quadrant, so the result lies between -90 and 270; e.g. longitude 90 and
        // latitude 0 give right ascension 90, with declination equal to the obliquity.
        rightAscension = 90 - Math.Atan2(Math.Cos(eclLonInRad), Math.Sin(eclLonInRad) * Math.Cos(eclObl) - Math.Tan(eclLatInRad) * Math.Sin(eclObl)) * rad2Deg;
    }
}
