using Microsoft.Data.Sqlite;

namespace Lanlanex.WPF.Data.Database;

public class LanlanexContext
{
    /// <summary>
    /// Built once in the constructor and shared by the setup connection and every connection from
    /// CreateConnection.
    /// </summary>
    private readonly string _connectionString;

    public LanlanexContext(string dbPath)
    {
        // dbPath is inserted as given; with the default open mode, SQLite creates the file on
        // first open if it does not exist.
        _connectionString = $"Data Source={dbPath}";
        // Running setup in the constructor means that building a context opens the file and
        // applies every pending migration. Any SQL failure surfaces as an exception from the
        // constructor.
        InitializeDatabase();
    }

    private void InitializeDatabase()
    {
        using var conn = new SqliteConnection(_connectionString);
        conn.Open();
        using (var pragma = conn.CreateCommand())
        {
            // journal_mode=WAL is stored in the database file, so setting it once here carries
            // over to later connections. busy_timeout makes a connection wait up to 5000 ms on a
            // lock before failing with a busy error. synchronous and temp_store apply only to this
            // connection.
            pragma.CommandText = """
                PRAGMA journal_mode=WAL;
                PRAGMA busy_timeout=5000;
                PRAGMA synchronous=NORMAL;
                PRAGMA temp_store=MEMORY;
                """;
            pragma.ExecuteNonQuery();
        }

        using var cmd = conn.CreateCommand();
        // Each statement is skipped for objects that already exist, so rerunning the script at
        // every start changes nothing already present. It also never adds columns to a table
        // created by an older schema, which the migrations below handle.
        cmd.CommandText = """
            CREATE TABLE IF NOT EXISTS NasabahEntity (
                id TEXT PRIMARY KEY,
                nama TEXT NOT NULL,
                nik TEXT NOT NULL UNIQUE,
                noTelepon TEXT NOT NULL,
                alamatJalan TEXT,
                alamatKelurahan TEXT,
                alamatKecamatan TEXT,
                alamatKota TEXT,
                alamatProvinsi TEXT,
                createdAt INTEGER NOT NULL,
                updatedAt INTEGER NOT NULL
            );

            CREATE TABLE IF NOT EXISTS BarangEntity (
                id TEXT PRIMARY KEY,
                nama TEXT NOT NULL,
                kategori TEXT NOT NULL,
                deskripsi TEXT,
                hargaPasar INTEGER NOT NULL,
                hargaTaksir INTEGER NOT NULL,
                kondisi TEXT,
                catatan TEXT,
                tglKeluar INTEGER NOT NULL DEFAULT 0
            );

            CREATE TABLE IF NOT EXISTS GadaiEntity (
                id TEXT PRIMARY KEY,
                idNasabah TEXT NOT NULL,
                idBarang TEXT NOT NULL,
                nomorBon TEXT NOT NULL UNIQUE,
                jumlahPinjaman INTEGER NOT NULL,
                bunga REAL NOT NULL,
                dendaPerHari REAL NOT NULL DEFAULT 0,
                jangkaWaktuHari INTEGER NOT NULL DEFAULT 1,
                biayaAdmin INTEGER NOT NULL DEFAULT 0,
                biayaProvisi INTEGER NOT NULL DEFAULT 0,
                status TEXT NOT NULL,
                tglGadai INTEGER NOT NULL,
                tglJatuhTempo INTEGER NOT NULL,
                tglPelunasan,
                FOREIGN KEY (idNasabah) REFERENCES NasabahEntity(id),
                FOREIGN KEY (idBarang) REFERENCES BarangEntity(id)
            );

            CREATE TABLE IF NOT EXISTS PembayaranEntity (
                id TEXT PRIMARY KEY,
                idGadai TEXT NOT NULL,
                jumlahBayar INTEGER NOT NULL,
                denda INTEGER NOT NULL DEFAULT 0,
                status TEXT NOT NULL,
                metodeBayar TEXT,
                tglBayar INTEGER NOT NULL,
                FOREIGN KEY (idGadai) REFERENCES GadaiEntity(id)
            );

            CREATE TABLE IF NOT EXISTS LelangEntity (
                id TEXT PRIMARY KEY,
                idGadai TEXT NOT NULL,
                tglLelang INTEGER NOT NULL,
                hargaLelang INTEGER NOT NULL,
                biayaAdmin INTEGER NOT NULL DEFAULT 0,
                status TEXT NOT NULL,
                keterangan TEXT,
                FOREIGN KEY (idGadai) REFERENCES GadaiEntity(id)
            );

            CREATE TABLE IF NOT EXISTS TransaksiEntity (
                id TEXT PRIMARY KEY,
                idGadai TEXT NOT NULL,
                jenis TEXT NOT NULL,
                jumlah INTEGER NOT NULL,
                keterangan TEXT,
                createdAt INTEGER NOT NULL,
                FOREIGN KEY (idGadai) REFERENCES GadaiEntity(id)
            );

            CREATE TABLE IF NOT EXISTS TaksirHistoryEntity (
                id TEXT PRIMARY KEY,
                idBarang TEXT NOT NULL,
                hargaPasarLama INTEGER NOT NULL DEFAULT 0,
                hargaPasarBaru INTEGER NOT NULL DEFAULT 0,
                hargaTaksirLama INTEGER NOT NULL DEFAULT 0,
                hargaTaksirBaru INTEGER NOT NULL DEFAULT 0,
                keterangan TEXT NOT NULL DEFAULT '',
                createdAt INTEGER NOT NULL DEFAULT 0,
                FOREIGN KEY (idBarang) REFERENCES BarangEntity(id)
            );

            CREATE INDEX IF NOT EXISTS idx_taksir_idBarang ON TaksirHistoryEntity(idBarang);
            CREATE INDEX IF NOT EXISTS idx_gadai_nasabah ON GadaiEntity(idNasabah);
            CREATE INDEX IF NOT EXISTS idx_gadai_barang ON GadaiEntity(idBarang);
            CREATE INDEX IF NOT EXISTS idx_gadai_status ON GadaiEntity(status);
            CREATE INDEX IF NOT EXISTS idx_pembayaran_gadai ON PembayaranEntity(idGadai);
            CREATE INDEX IF NOT EXISTS idx_lelang_gadai ON LelangEntity(idGadai);
            CREATE INDEX IF NOT EXISTS idx_transaksi_gadai ON TransaksiEntity(idGadai);
            CREATE INDEX IF NOT EXISTS idx_taksir_barang ON TaksirHistoryEntity(idBarang);

            CREATE TABLE IF NOT EXISTS PinjamanEntity (
                id TEXT PRIMARY KEY,
                idNasabah TEXT NOT NULL,
                idBarang TEXT,
                nomorPinjaman TEXT NOT NULL UNIQUE,
                jumlahPinjaman INTEGER NOT NULL,
                bungaPersen REAL NOT NULL,
                dendaPerHari REAL NOT NULL DEFAULT 0,
                periode TEXT NOT NULL,
                metode TEXT,
                jenisBunga TEXT,
                jangkaWaktu INTEGER NOT NULL DEFAULT 1,
                biayaAdmin INTEGER NOT NULL DEFAULT 0,
                status TEXT NOT NULL,
                tglPinjaman INTEGER NOT NULL,
                tglJatuhTempo INTEGER NOT NULL,
                tglLunas INTEGER,
                keterangan TEXT,
                FOREIGN KEY (idNasabah) REFERENCES NasabahEntity(id),
                FOREIGN KEY (idBarang) REFERENCES BarangEntity(id)
            );

            CREATE TABLE IF NOT EXISTS PinjamanTransaksiEntity (
                id TEXT PRIMARY KEY,
                idPinjaman TEXT NOT NULL,
                angsuranKe INTEGER NOT NULL,
                jumlahBayar INTEGER NOT NULL,
                bungaBayar INTEGER NOT NULL DEFAULT 0,
                denda INTEGER NOT NULL DEFAULT 0,
                pokokBayar INTEGER NOT NULL DEFAULT 0,
                sisaPokok INTEGER NOT NULL DEFAULT 0,
                metodeBayar TEXT,
                tglBayar INTEGER NOT NULL,
                status TEXT NOT NULL DEFAULT 'LUNAS',
                FOREIGN KEY (idPinjaman) REFERENCES PinjamanEntity(id)
            );

            CREATE TABLE IF NOT EXISTS DataUsahaEntity (
                id TEXT PRIMARY KEY,
                namaUsaha TEXT NOT NULL DEFAULT '',
                alamat TEXT NOT NULL DEFAULT '',
                telepon TEXT NOT NULL DEFAULT '',
                kota TEXT NOT NULL DEFAULT '',
                updatedAt INTEGER NOT NULL DEFAULT 0
            );

            CREATE TABLE IF NOT EXISTS UserEntity (
                id TEXT PRIMARY KEY,
                username TEXT NOT NULL UNIQUE,
                password TEXT NOT NULL,
                role TEXT NOT NULL DEFAULT 'admin',
                createdAt INTEGER NOT NULL DEFAULT 0
            );

            CREATE INDEX IF NOT EXISTS idx_pinjaman_nasabah ON PinjamanEntity(idNasabah);
            """;
        // A single ExecuteNonQuery runs the whole multi-statement script, with each statement
        // executed in turn.
        cmd.ExecuteNonQuery();

        // Migration: add dendaPerHari columns
        using (var checkCmd = conn.CreateCommand())
        {
            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('GadaiEntity') WHERE name='dendaPerHari'";
            var hasDendaGadai = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasDendaGadai == 0)
            {
                checkCmd.CommandText = "ALTER TABLE GadaiEntity ADD COLUMN dendaPerHari REAL NOT NULL DEFAULT 0";
                checkCmd.ExecuteNonQuery();
            }

            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('PinjamanEntity') WHERE name='dendaPerHari'";
            var hasDendaPinjaman = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasDendaPinjaman == 0)
            {
                checkCmd.CommandText = "ALTER TABLE PinjamanEntity ADD COLUMN dendaPerHari REAL NOT NULL DEFAULT 0";
                checkCmd.ExecuteNonQuery();
            }

            // jenisBunga is added without a default, so loans that already exist keep NULL in it.
            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('PinjamanEntity') WHERE name='jenisBunga'";
            var hasJenisBunga = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasJenisBunga == 0)
            {
                checkCmd.CommandText = "ALTER TABLE PinjamanEntity ADD COLUMN jenisBunga TEXT";
                checkCmd.ExecuteNonQuery();
            }

            // Existing items get 0, meaning the collateral has not been picked up.
            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('BarangEntity') WHERE name='tglKeluar'";
            var hasTglKeluar = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasTglKeluar == 0)
            {
                checkCmd.CommandText = "ALTER TABLE BarangEntity ADD COLUMN tglKeluar INTEGER NOT NULL DEFAULT 0";
                checkCmd.ExecuteNonQuery();
            }

            // Migration: rename GadaiEntity columns
            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('GadaiEntity') WHERE name='bungaPersen'";
            var hasBungaPersen = (long)(checkCmd.ExecuteScalar() ?? 0L);
            // Each rename runs only while the old name is still present, so a file that has
            // already been migrated skips it. Existing values carry over under the new names that
            // the script's column list and the queries use.
            if (hasBungaPersen > 0)
            {
                checkCmd.CommandText = "ALTER TABLE GadaiEntity RENAME COLUMN bungaPersen TO bunga";
                checkCmd.ExecuteNonQuery();
            }

            // Same pattern as above: periode becomes jangkaWaktuHari only on a table that still
            // has the old column.
            checkCmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('GadaiEntity') WHERE name='periode'";
            var hasPeriode = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasPeriode > 0)
            {
                checkCmd.CommandText = "ALTER TABLE GadaiEntity RENAME COLUMN periode TO jangkaWaktuHari";
                checkCmd.ExecuteNonQuery();
            }

            // Migration: create DataUsahaEntity if not exists
            checkCmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='DataUsahaEntity'";
            var hasDataUsaha = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasDataUsaha == 0)
            {
                checkCmd.CommandText = """
                    CREATE TABLE DataUsahaEntity (
                        id TEXT PRIMARY KEY,
                        namaUsaha TEXT NOT NULL DEFAULT '',
                        alamat TEXT NOT NULL DEFAULT '',
                        telepon TEXT NOT NULL DEFAULT '',
                        kota TEXT NOT NULL DEFAULT '',
                        updatedAt INTEGER NOT NULL DEFAULT 0
                    )
                    """;
                checkCmd.ExecuteNonQuery();
            }

            // Migration: create UserEntity if not exists
            checkCmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='UserEntity'";
            var hasUser = (long)(checkCmd.ExecuteScalar() ?? 0L);
            if (hasUser == 0)
            {
                checkCmd.CommandText = """
                    CREATE TABLE UserEntity (
                        id TEXT PRIMARY KEY,
                        username TEXT NOT NULL UNIQUE,
                        password TEXT NOT NULL,
                        role TEXT NOT NULL DEFAULT 'admin',
                        createdAt INTEGER NOT NULL DEFAULT 0
                    )
                    """;
                checkCmd.ExecuteNonQuery();
            }

            // Migration: create HakAksesEntity if not exists
            checkCmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='HakAksesEntity'";
            var hasHakAkses = (long)(checkCmd.ExecuteScalar() ?? 0L);
            // HakAksesEntity is not in the script above, so this branch is the only place it is
            // created. Seeding runs only inside the same branch, so the default role rows are
            // inserted once, when the table first appears, and later edits to them survive a
            // restart.
            if (hasHakAkses == 0)
            {
                checkCmd.CommandText = """
                    CREATE TABLE HakAksesEntity (
                        id TEXT PRIMARY KEY,
                        role TEXT NOT NULL UNIQUE,
                        hakAksesJson TEXT NOT NULL
                    )
                    """;
                checkCmd.ExecuteNonQuery();

                // SeedHakAkses reuses checkCmd and leaves its two parameters attached. It runs
                // last here, so no later command text on checkCmd picks them up.
                SeedHakAkses(checkCmd);
            }

        }
    }

    /// <summary>
    /// Inserts two rows, for the admin and operator roles, with permission JSON taken from
    /// DefaultHakAkses. role is UNIQUE, so inserting these rows again into the same table would
    /// fail with a constraint error; this is why the only call sits behind the table-existence
    /// check.
    /// </summary>
    private static void SeedHakAkses(SqliteCommand cmd)
    {
        cmd.CommandText = """
            INSERT INTO HakAksesEntity (id, role, hakAksesJson) VALUES
                ('AKS-ADMIN', 'admin', @adminJson),
                ('AKS-OPR', 'operator', @oprJson)
            """;
        cmd.Parameters.AddWithValue("@adminJson", Models.DefaultHakAkses.Admin);
        cmd.Parameters.AddWithValue("@oprJson", Models.DefaultHakAkses.Operator);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// The returned connection is already open and belongs to the caller, who must dispose it, as
    /// each DAO method does with using. busy_timeout and synchronous are per-connection settings,
    /// so they are applied to every new connection, while WAL mode comes from the file setting made
    /// in InitializeDatabase.
    /// </summary>
    public SqliteConnection CreateConnection()
    {
        var conn = new SqliteConnection(_connectionString);
        conn.Open();
        using var pragma = conn.CreateCommand();
        pragma.CommandText = """
            PRAGMA busy_timeout=5000;
            PRAGMA synchronous=NORMAL;
            """;
        pragma.ExecuteNonQuery();
        return conn;
    }
}
