using System;

/// <summary>
/// Stores the observer's geo coordinates
/// </summary>
[Serializable]
public class GeoCoordinates {

    /// <summary>
    /// Longitude in degrees
    /// </summary>
    public float longitude;
    /// <summary>
    /// Latitude in degrees
    /// </summary>
    public float latitude;
    /// <summary>
    /// Elevation of the observer in meters
    /// </summary>
    public float elevation;
    /// <summary>
    /// Time zone, used for ephemeris calculation
    /// </summary>
    public int timeZone;
}
