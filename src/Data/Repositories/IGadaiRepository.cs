/*
 * Declares asynchronous access to Gadai records: insert, status change, and reads by id, Nasabah,
 * active state or due range, some returning GadaiWithDetails, plus RiwayatNasabah per Nasabah.
 * Status changes go through UpdateStatus only; no general update is declared.
 */
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface IGadaiRepository
    {
        Task Insert(Gadai gadai);
        Task UpdateStatus(string id, GadaiStatus status);
        Task<Gadai?> GetById(string id);
        Task<List<Gadai>> GetByNasabah(string idNasabah);
        Task<List<Gadai>> GetAktif();
        Task<List<Gadai>> GetJatuhTempo(long start, long end);
        Task<List<Gadai>> GetAll();
        Task<List<GadaiWithDetails>> GetAktifWithDetails();
        Task<List<GadaiWithDetails>> GetAllWithDetails();
        Task<List<GadaiWithDetails>> GetJatuhTempoDetails(long batasAtas);
        Task<List<RiwayatNasabah>> GetRiwayatNasabah(string idNasabah);
    }
}
