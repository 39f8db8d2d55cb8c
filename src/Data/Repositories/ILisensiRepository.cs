/*
 * Declares asynchronous license operations: read the stored Lisensi, save a serial number, check
 * or remove activation, get Status, and InitTrial.
 */
using Lanlanex.WPF.Models;
using System.Threading.Tasks;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface ILisensiRepository
    {
        Task<Lisensi?> Get();
        Task<bool> Simpan(string serialNumber);
        Task<bool> IsAktif();
        Task HapusAktivasi();
        Task<Status> GetStatus();
        Task<int> InitTrial();
    }
}
