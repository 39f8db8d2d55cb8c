using Lanlanex.WPF.Data.Repositories;

namespace Lanlanex.WPF.Services;

// PLACEHOLDER: to be written.
public class AktivasiService
{
    public AktivasiResult Execute(string key) => new(false, "");
}

public record AktivasiResult(bool Sukses, string Pesan)
{
}
