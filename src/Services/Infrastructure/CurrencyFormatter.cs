/*
 * Formats rupiah amounts with Indonesian grouping and no decimals, so 1500000 becomes "Rp
 * 1.500.000"; the double overload rounds to whole rupiah.
 */
using System.Globalization;

namespace Lanlanex.WPF.Services.Infrastructure;

public static class CurrencyFormatter
{
    private static readonly CultureInfo Indonesia = new CultureInfo("id-ID");

    public static string Format(long amount)
    {
        return $"Rp {amount.ToString("N0", Indonesia)}";
    }

    public static string Format(double amount)
    {
        return $"Rp {amount.ToString("N0", Indonesia)}";
    }
}
