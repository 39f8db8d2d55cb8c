using Lanlanex.WPF.Data.Repositories;

namespace Lanlanex.WPF.Services;

// PLACEHOLDER: to be written.
public class TaksirBarangService
{

}
