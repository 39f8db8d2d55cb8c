/*
 * Computes the late fee for one gadai without recording anything. It returns 0 when the gadai is
 * missing or not yet past due, and otherwise applies the same rule as
 * ProsesPembayaranService.HitungDenda.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class HitungDendaService
    {
        private readonly GadaiDao _gadaiDao;
        private readonly DateTimeUtil _dt;

        public HitungDendaService(GadaiDao gadaiDao, DateTimeUtil dt)
        {
            _gadaiDao = gadaiDao;
            _dt = dt;
        }

        public long Execute(string idGadai)
        {
            var gadai = _gadaiDao.GetById(idGadai);
            if (gadai == null) return 0;

            var now = _dt.Now();
            if (now <= gadai.TglJatuhTempo) return 0;

            // Timestamps are milliseconds, so dividing by 86,400,000 gives whole days late,
            // rounded down, and Max charges at least one day: 1,000,000 late 2.5 days gives
            // 10,000, late 3 hours gives 5,000.
            var hariTelat = (now - gadai.TglJatuhTempo) / 86400000L;
            return (long)(gadai.JumlahPinjaman * 0.005 * System.Math.Max(1, hariTelat));
        }
    }
}
