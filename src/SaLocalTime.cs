using System;
using DG;

/// <summary>
/// The device clock (SaTime holds the server clock). GetNowTime is a local timestamp (read it back
/// with Utils.ConvertFromLocalTimestamp); now is the device time as Unix seconds.
/// </summary>
public class SaLocalTime
{
    static SaLocalTime sCurrent = null;

    public static SaLocalTime Current
    {
        get
        {
            if (sCurrent == null)
            {
                sCurrent = new SaLocalTime();
            }
            return sCurrent;
        }
    }

    public double GetNowTime
    {
        get { return Utils.ConvertToLocalTimestamp(DateTime.Now); }
    }

    public int now
    {
        get { return (int)Utils.ConvertToUnixTimestamp(DateTime.Now); }
    }
}
