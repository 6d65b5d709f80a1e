/*
 * Computes the horizontal position of the Sun or the Moon for a local time and observer location,
 * and writes azimuth and altitude in degrees into celestialCoordinates. The Sun branch works
 * through a closed-form chain of mean longitude, anomaly, obliquity and equation of time. The Moon
 * branch sums periodic terms into an ecliptic longitude and converts it through
 * AstronomicUtilities.
 */
using System;
using UnityEngine;

public class PredefinedCelestialBodies : NearCelestialBody
{

    const double deg2Rad = Math.PI / 180.0; 
    const double rad2Deg = 180.0 / Math.PI;

    public enum PredefinedCelestialBody
    {
        Sun,
        Moon
    }
    public PredefinedCelestialBody celestialBody = PredefinedCelestialBody.Sun;

    public override void UpdatePosition(UniversalTime localTime, GeoCoordinates geoCoordinates)
    {
        switch(celestialBody)
        {
            case PredefinedCelestialBody.Sun:
                {
                    // Subtracting timeZone/24 turns local Julian days into UTC; a timeZone of 2
                    // removes 2/24 ≈ 0.083 days.
                    double julianDaysUTC = localTime.JulianDays - (geoCoordinates.timeZone / 24f);
                    double dayFrac = localTime.NormalizedTimePastMidnight;
                    // jCent is the UTC day count relative to the subtracted reference day, in
                    // units of 36525 days, and is the time variable of every polynomial below.
                    double jCent = (julianDaysUTC - 2451545d) / 36525d;
                    double latRad = geoCoordinates.latitude * deg2Rad;
                    double geomMeanLongSun = (280.46646 + jCent * (36000.76983 + 0.0003032 * jCent)) % 360d;
                    double geomMeanAnomSun = 357.52911 + jCent * (35999.05029 - 0.0001537 * jCent);
                    double orbitEccentricity = 0.016708634 - jCent * (0.000042037 + 0.0000001267 * jCent);
                    double meanObliqEcliptic = 23d + (26d + ((21.448 + jCent * (46.815 + jCent * (0.00059 - jCent * (0.001813)))) / 60d)) / 60d;
                    double obliqCor = meanObliqEcliptic + 0.00256 * Math.Cos(deg2Rad * (125.04 - 1934.136 * jCent));
                    double varY = Math.Tan(deg2Rad * (obliqCor / 2)) * Math.Tan(deg2Rad * obliqCor / 2);
                    double geomMeanAnomSunRad = geomMeanAnomSun * deg2Rad;
                    double geomMeanLongSunRad = geomMeanLongSun * deg2Rad;
                    // eqOfTime comes out in minutes: rad2Deg turns the radian sum into degrees,
                    // and 4 converts degrees to minutes.
                    double eqOfTime = 4 * rad2Deg * (varY * Math.Sin(2 * geomMeanLongSunRad)
                        - 2 * orbitEccentricity * Math.Sin(geomMeanAnomSunRad)
                        + 4 * orbitEccentricity * varY * Math.Sin(geomMeanAnomSunRad) * Math.Cos(2 * geomMeanLongSunRad)
                        - 0.5 * varY * varY * Math.Sin(4 * geomMeanLongSunRad)
                        - 1.25 * orbitEccentricity * orbitEccentricity * Math.Sin(2 * geomMeanAnomSunRad));
                    // Adds the minutes of the day, eqOfTime, 4 minutes per degree of longitude,
                    // and minus 60 per hour of time zone; C# % keeps the sign, so the result can
                    // be negative.
                    double trueSolarTime = (dayFrac * 1440d + eqOfTime + 4 * geoCoordinates.longitude - 60 * geoCoordinates.timeZone) % 1440;
                    double sunEqOfCtr = Math.Sin(deg2Rad*geomMeanAnomSun)*(1.914602-jCent*(0.004817+0.000014*jCent))+Math.Sin(deg2Rad*2*geomMeanAnomSun)*(0.019993-0.000101*jCent)+Math.Sin(deg2Rad*3*geomMeanAnomSun)*(0.000289);
                    double sunTrueLong = geomMeanLongSun + sunEqOfCtr;
                    double sunApparentLong = sunTrueLong - 0.00569 - 0.00478 * Math.Sin(deg2Rad * (125.04 - 1934.136 * jCent));
                    double declination = Math.Asin(Math.Sin(deg2Rad * obliqCor) * Math.Sin(deg2Rad * sunApparentLong));
                    // Converts minutes to degrees from solar noon, so 720 gives 0 and 1080 gives
                    // 90; a negative trueSolarTime is shifted by +180 instead of -180.
                    double hourAngle = (trueSolarTime < 0) ? (trueSolarTime / 4.0 + 180.0) : (trueSolarTime / 4.0 - 180.0);
    
                    double zenith = Math.Acos(Math.Sin(latRad) * Math.Sin(declination) + Math.Cos(latRad) * Math.Cos(declination) * Math.Cos(hourAngle * deg2Rad));
                    double altitude = 90d - rad2Deg * zenith;
                    // A positive hourAngle uses acos+180 and a non-positive one uses 540-acos,
                    // each wrapped with % 360 so the azimuth stays within 0..360 degrees.
                    double azimuth = (hourAngle > 0) ? ((rad2Deg * Math.Acos(((Math.Sin(latRad) * Math.Cos(zenith)) - Math.Sin(declination)) / (Math.Cos(latRad) * Math.Sin(zenith))) + 180) % 360) : ((540 - rad2Deg * Math.Acos((Math.Sin(latRad) * Math.Cos(zenith) - Math.Sin(declination)) / (Math.Cos(latRad) * Math.Sin(zenith)))) % 360);    
                    
                    celestialCoordinates.coordinateSystem = CelestialCoordinates.CoordinateSystem.Horizontal;
                    celestialCoordinates.coordinateA = (float)azimuth;
                    celestialCoordinates.coordinateB = (float)altitude;
                }
                break;
            case PredefinedCelestialBody.Moon:
                {
                    double jd = localTime.JulianDays - (geoCoordinates.timeZone / 24f);
                    // Each angle term divides days since a reference day by a period, keeps the
                    // fraction with NormalizeTo01 and scales it to radians.
                    double synPhase = NormalizeTo01((jd - 2451550.1) / 29.530588853) * 2.0 * Math.PI;
                    double sidRotation = 2.0 * Math.PI * NormalizeTo01((jd - 2451562.2) / 27.55454988);
                    double nodesRotation = 2.0 * Math.PI * NormalizeTo01((jd - 2451565.2) / 27.212220817);
                    double orbitalInclination = 5.1 * Math.Sin(nodesRotation);
                    double orbitalPhi = NormalizeTo01((jd - 2451555.8) / 27.321582241);
                    // eLongitude in degrees is 360 times the orbital fraction plus sine
                    // corrections of 6.3, 1.3 and 0.7 degrees amplitude.
                    double eLongitude = 360.0 * orbitalPhi + 6.3 * Math.Sin(sidRotation) + 1.3 * Math.Sin(2.0 * synPhase - sidRotation) + 0.7 * Math.Sin(2.0 * synPhase);

                    double declination;
                    double rightAsc;

                    AstronomicUtilities.ConvertEclipticToEquatorial(out rightAsc, out declination, eLongitude, orbitalInclination, 23.439168);

                    double azimuth;
                    double altitude;

                    // jd is already shifted to UTC here, while HoursPastMidnight is passed
                    // straight from localTime.
                    AstronomicUtilities.ConvertEquatorialToHorizontal(out azimuth, out altitude, rightAsc, declination, jd, localTime.HoursPastMidnight, geoCoordinates);  
                    celestialCoordinates.coordinateSystem = CelestialCoordinates.CoordinateSystem.Horizontal;
                    celestialCoordinates.coordinateA = (float)azimuth;
                    celestialCoordinates.coordinateB = (float)altitude;
                }
                break;
        }
    }


    private double NormalizeTo01(double v)
    {
        // Keeps the fractional part in [0,1): 2.3 gives 0.3, and -0.25 gives 0.75 because
        // Math.Floor rounds toward negative infinity.
        v -= Math.Floor(v);
        if (v < 0)
            v++;
        return v;
    }


}
