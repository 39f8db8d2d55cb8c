/*
 * Reads and saves the single business profile; Get creates and stores a default profile the first
 * time none exists, so callers never receive null.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class DataUsahaService(DataUsahaDao dao, IdGenerator idGen, DateTimeUtil dt)
{
    public DataUsaha Get()
    {
        var data = dao.Get();
        if (data == null)
        {
            data = new DataUsaha
            {
                Id = idGen.NewId("USH"),
                NamaUsaha = "Lanlanex",
                UpdatedAt = dt.Now()
            };
            dao.Upsert(data);
        }
        return data;
    }

    public void Save(DataUsaha data)
    {
        // UpdatedAt is stamped before the upsert, overwriting any value the caller set.
        data.UpdatedAt = dt.Now();
        dao.Upsert(data);
    }
}
