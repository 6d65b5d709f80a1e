using System;

/// <summary>
/// Represents the time and date
/// </summary>
[Serializable]
public class UniversalTime {
    /// <summary>
    /// Byte representation of the Ticks.
    /// </summary>
    public byte[] ticksInternal = new byte[8];
    /// <summary>
    /// Snapshot of the ticks as of the last HasChanged read or the last Ticks assignment.
    /// </summary>
    private byte[] ticksInternalPrev = new byte[8];

    /// <summary>
    /// Constructor to create a new UniversalTime object.
    /// </summary>
    public UniversalTime() {
        Ticks = DateTime.Now.Ticks;
    }

    /// <summary>
    /// Constructor to create a new UniversalTime object.
    /// </summary>
    /// <param name="ticks">the time represented as ticks</param>
    public UniversalTime(long ticks) {
        Ticks = ticks;
    }

    /// <summary>
    /// Constructor to create a new UniversalTime object.
    /// </summary>
    /// <param name="ticks">the time represented internally</param>
    public UniversalTime(byte[] ticks) {
        // Keeps the passed array itself, not a copy. ToInt64 needs at least 8 bytes in it.
        ticksInternal = ticks;
    }

    public bool HasChanged {
        get {
            // Reading this resets the snapshot, so a second read returns false unless Ticks
            // changed in between.
            bool changed = Math.Abs(BitConverter.ToInt64(ticksInternal, 0) - BitConverter.ToInt64(ticksInternalPrev, 0)) > 0;
            ticksInternal.CopyTo(ticksInternalPrev, 0);
            return changed;
        }
    }

    public int Year {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Year;
        }
        set {
            try {
                DateTime dt = new DateTime(Ticks);
                // Adding the year difference keeps month and day, except that February 29 becomes
                // the 28th in a non-leap year. An out-of-range result clamps to the minimum or
                // maximum DateTime.
                dt = dt.AddYears(value - new DateTime(Ticks).Year);
                Ticks = dt.Ticks;
            } catch {
                if(value - new DateTime(Ticks).Year < 0)
                    Ticks = DateTime.MinValue.Ticks;
                else
                    Ticks = DateTime.MaxValue.Ticks;
            }
        }
    }

    public int Month {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Month;
        }
        set {
            try {
                DateTime dt = new DateTime(Ticks);
                // The value is not range-checked. For example, 13 set in December moves one month
                // forward, to January of the next year.
                dt = dt.AddMonths(value - new DateTime(Ticks).Month);
                Ticks = dt.Ticks;
            } catch {
                if (value - new DateTime(Ticks).Month < 0)
                    Ticks = DateTime.MinValue.Ticks;
                else
                    Ticks = DateTime.MaxValue.Ticks;
            }
        }
    }

    public int Day {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Day;
        }
        set {
            DateTime dt = new DateTime(Ticks);
            // The day difference is added as a time span, so 0 set on day 1 gives the last day of
            // the previous month. AddTicks clamps at the DateTime limits.
            AddTicks(TimeSpan.FromDays(value - dt.Day).Ticks);
        }
    }

    public int Hour
    {
        get
        {
            DateTime dt = new DateTime(Ticks);
            return dt.Hour;
        }
        set
        {
            DateTime dt = new DateTime(Ticks);
            AddTicks(TimeSpan.FromHours(value - dt.Hour).Ticks);
        }
    }

    public int Minute {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Minute;
        }
        set {
            DateTime dt = new DateTime(Ticks);
            AddTicks(TimeSpan.FromMinutes(value - dt.Minute).Ticks);
        }
    }

    public int Second {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Second;
        }
        set {
            DateTime dt = new DateTime(Ticks);
            AddTicks(TimeSpan.FromSeconds(value - dt.Second).Ticks);
        }
    }

    public int MilliSecond {
        get {
            DateTime dt = new DateTime(Ticks);
            return dt.Millisecond;
        }
        set {
            DateTime dt = new DateTime(Ticks);
            AddTicks(TimeSpan.FromMilliseconds(value - dt.Millisecond).Ticks);
        }
    }

    /// <summary>
    /// The Julian date [days]
    /// </summary>
    public double JulianDays {
        get {
            // ToOADate's day count plus this offset gives the Julian date in days.
            return InternalDate.ToOADate() + 2415018.5;
        }
    }

    /// <summary>
    /// The time as portion of the whole day [0.0 start of a day, 1.0 end of the day]
    /// </summary>
    public double NormalizedTimePastMidnight {
        get {
            // Milliseconds are ignored, e.g. 18:30:00 gives 18.5 / 24 ≈ 0.7708. The range is [0,
            // 1).
            return (Hour + Minute / 60.0 + Second / 3600.0) / 24.0;
        }
    }

    /// <summary>
    /// The time as portion of the whole day [0 start of a day, 24 end of the day]
    /// </summary>
    public double HoursPastMidnight {
        get {
            return Hour + Minute / 60.0 + Second / 3600.0;
        }
    }

    /// <summary>
    /// Internal DateTime representation
    /// </summary>
    public DateTime InternalDate {
        get {
            return new DateTime(Ticks);
        }
    }

    /// <summary>
    /// Ticks representing the time/date value
    /// </summary>
    public long Ticks {
        get
        {
            return BitConverter.ToInt64(ticksInternal, 0);
        }
        set
        {
            // The old array becomes the snapshot, so HasChanged compares against the value before
            // this assignment.
            ticksInternalPrev = ticksInternal;
            ticksInternal = BitConverter.GetBytes(value);
        }
    }

    /// <summary>
    /// Add the time in Ticks to this object
    /// </summary>
    /// <param name="addTicks">the amount of ticks to add</param>
    public void AddTicks(long addTicks) {
        // A zero step leaves both arrays untouched, so HasChanged is unaffected.
        if(addTicks == 0)
            return;

        DateTime dt = new DateTime(Ticks);
        // The result is clamped to the DateTime range instead of letting AddTicks throw.
        if(dt.Ticks + addTicks < DateTime.MinValue.Ticks)
            dt = DateTime.MinValue;
        else if (dt.Ticks + addTicks > DateTime.MaxValue.Ticks)
            dt = DateTime.MaxValue;
        else
            dt = dt.AddTicks(addTicks);
        Ticks = dt.Ticks;
    }

    /// <summary>
    /// Returns a bool that tells you if the year is a leap year.
    /// Rules thanks to http://en.wikipedia.org/wiki/Leap_year
    /// </summary>
    /// <param name="year">which year</param>
    public static bool IsLeapYear(int year) {
        // The checks must run in this order, e.g. 400 gives true, 300 gives false and 8 gives
        // true.
        if(year % 400 == 0)
            return true;
        if(year % 100 == 0)
            return false;
        if(year % 4 == 0)
            return true;
        return false;
    }
}
