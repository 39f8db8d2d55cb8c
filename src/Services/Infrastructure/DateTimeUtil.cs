/*
 * Time helpers on Unix epoch milliseconds. Now and DaysFromNow work in UTC, while StartOfDay and
 * EndOfDay find the day in the machine's local time zone.
 */
namespace Lanlanex.WPF.Services.Infrastructure;

public class DateTimeUtil
{
    public long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    public long StartOfDay(long timestamp)
    {
        var dt = DateTimeOffset.FromUnixTimeMilliseconds(timestamp).ToLocalTime();
        var local = new DateTimeOffset(dt.Year, dt.Month, dt.Day, 0, 0, 0, dt.Offset);
        return local.ToUnixTimeMilliseconds();
    }

    public long EndOfDay(long timestamp)
    {
        var dt = DateTimeOffset.FromUnixTimeMilliseconds(timestamp).ToLocalTime();
        // Last millisecond of the local day, so a range from StartOfDay to EndOfDay covers the
        // whole day inclusively.
        var local = new DateTimeOffset(dt.Year, dt.Month, dt.Day, 23, 59, 59, 999, dt.Offset);
        return local.ToUnixTimeMilliseconds();
    }

    public long DaysFromNow(int days)
    {
        var dt = DateTimeOffset.UtcNow;
        dt = dt.AddDays(days);
        return dt.ToUnixTimeMilliseconds();
    }
}
