using Lanlanex.WPF.Data.Repositories;

namespace Lanlanex.WPF.Services;

// PLACEHOLDER: to be written.
public class AksesService
{
    public void LoadForRole(string role) { }
    public bool CanAccess(string menu) => false;
    public bool CanEdit => false;
    public bool CanDelete => false;
    public bool CanManageUsers => false;
}
