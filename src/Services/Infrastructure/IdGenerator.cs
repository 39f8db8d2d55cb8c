/*
 * Issues ids from one counter that is seeded with the start time in milliseconds and bumped
 * atomically. NewId writes the counter in hex after a prefix, so its values never repeat within
 * one instance; NewBonNumber shares the same counter and takes only its last three digits.
 */
namespace Lanlanex.WPF.Services.Infrastructure;

public class IdGenerator
{
    private long _counter;

    public IdGenerator()
    {
        _counter = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public string NewId(string prefix)
    {
        var val = Interlocked.Increment(ref _counter);
        return $"{prefix}{val:x8}";
    }

    public string NewBonNumber()
    {
        var now = DateTimeOffset.UtcNow;
        return $"BN{now:yyMMddHHmmss}{Interlocked.Increment(ref _counter) % 1000:D3}";
    }
}
