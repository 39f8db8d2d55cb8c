/*
 * Passes straight through to GadaiDao for the pledge lists the screens need; each method returns
 * what the matching DAO query returns, with no filtering or checks of its own.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services;

public class DaftarGadaiService(GadaiDao gadaiDao)
{
    public List<Gadai> GetAktif() => gadaiDao.GetAktif();
    public List<Gadai> GetJatuhTempo(long start, long end) => gadaiDao.GetJatuhTempo(start, end);
    public List<Gadai> GetByNasabah(string idNasabah) => gadaiDao.GetByNasabah(idNasabah);
    public List<Gadai> GetAll() => gadaiDao.GetAll();
    public List<GadaiWithDetails> GetAktifWithDetails() => gadaiDao.GetAktifWithDetails();
    public List<GadaiWithDetails> GetAllWithDetails() => gadaiDao.GetAllWithDetails();
    public List<GadaiWithDetails> GetJatuhTempoDetails(long batasAtas) => gadaiDao.GetJatuhTempoDetails(batasAtas);
}
