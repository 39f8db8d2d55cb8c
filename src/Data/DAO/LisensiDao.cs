/*
 * Keeps one license or trial record as a JSON file in the user's local application data, protected
 * by an HMAC-SHA256 signature over its four fields. Simpan writes a full license and InitTrial
 * writes a trial; each builds the record, signs it, and saves it. Get reads the file back and
 * returns null unless it parses and its stored signature matches one computed afresh. IsAktif and
 * InitTrial both rely on Get, so an edited or corrupt file is treated the same as no license at
 * all.
 */
using Lanlanex.WPF.Models;
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Security.Cryptography;

namespace Lanlanex.WPF.Data.DAO
{
    /// <summary>
    /// License DAO with offline JSON storage + HMACSHA256 signature.
    /// Format: machineKey|lisensiKey|expiryDate|isTrial
    /// </summary>
    public class LisensiDao
    {
        /// <summary>
        /// One record per Windows user, kept under local application data in a "lanlanex" folder.
        /// </summary>
        private static readonly string _folder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
            "lanlanex");
        
        private static readonly string _file = Path.Combine(_folder, "license.json");

        /// <summary>
        /// The JSON shape of the file; Signature holds the lowercase hex HMAC of the other four
        /// properties.
        /// </summary>
        private class LicenseData
        {
            public string? MachineKey { get; set; }
            public string? LisensiKey { get; set; }
            public long ExpiryDate { get; set; }
            public bool IsTrial { get; set; }
            public string? Signature { get; set; }
        }
        
        /// <summary>
        /// Builds the key by joining four string parts with the separators "@", "!" and "!" and
        /// UTF-8 encoding the result; changing any part makes every file signed earlier fail
        /// verification.
        /// </summary>
        private static byte[] GetHmacKey()
        {
            string p = "HMAC_KEY_PART_1"; 
            string s = "HMAC_KEY_PART_2"; 
            string k = "HMAC_KEY_PART_3"; 
            string v = "HMAC_KEY_PART_4";
            return Encoding.UTF8.GetBytes($"{p}@{s}!{k}!{v}");
        }

        private static string ComputeSignature(string machineKey, string lisensiKey, long expiryDate, bool isTrial)
        {
            // Fields are joined with "|", and a bool formats as "True" or "False", so a trial
            // record signs text ending in "|True".
            string payload = $"{machineKey}|{lisensiKey}|{expiryDate}|{isTrial}";
            using var hmac = new HMACSHA256(GetHmacKey());
            byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(payload));
            return Convert.ToHexStringLower(hash);
        }

        private static bool VerifySignature(LicenseData data)
        {
            if (string.IsNullOrEmpty(data.Signature)) return false;
            
            string expected = ComputeSignature(
                data.MachineKey ?? "",
                data.LisensiKey ?? "",
                data.ExpiryDate,
                data.IsTrial
            );
            
            // Case is ignored, so a signature written in upper-case hex also matches.
            return string.Equals(data.Signature, expected, StringComparison.OrdinalIgnoreCase);
        }

        public Lisensi? Get()
        {
            // Any failure, such as an unreadable file, malformed JSON or wrongly typed values,
            // falls into the catch and yields null, the same result as a missing file.
            try
            {
                if (!File.Exists(_file)) return null;

                var json = File.ReadAllText(_file, Encoding.UTF8);
                var data = JsonSerializer.Deserialize<LicenseData>(json);
                
                if (data == null) return null;

                // Verify signature
                if (!VerifySignature(data))
                {
                    return null;
                }

                return new Lisensi
                {
                    MachineKey = data.MachineKey ?? "",
                    LisensiKey = data.LisensiKey ?? "",
                    ExpiryDate = data.ExpiryDate,
                    IsTrial = data.IsTrial
                };
            }
            catch
            {
                return null; // Tampered or invalid file
            }
        }

        /// <summary>
        /// Creates the folder if needed and replaces any existing file completely.
        /// </summary>
        private void Save(LicenseData data)
        {
            Directory.CreateDirectory(_folder);
            var json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(_file, json, Encoding.UTF8);
        }

        public void Simpan(string serialNumber, string lisensiKey, long expiryDate)
        {
            var data = new LicenseData
            {
                MachineKey = serialNumber,
                LisensiKey = lisensiKey,
                ExpiryDate = expiryDate,
                IsTrial = false
            };
            data.Signature = ComputeSignature(data.MachineKey, data.LisensiKey, data.ExpiryDate, data.IsTrial);
            Save(data);
        }

        /// <summary>
        /// A verified trial record counts as active whatever its ExpiryDate holds. A full license
        /// only needs an ExpiryDate greater than zero; no comparison with the current time is made
        /// here.
        /// </summary>
        public bool IsAktif()
        {
            var l = Get();
            if (l == null) return false;
            if (l.IsTrial) return true;
            return l.ExpiryDate > 0;
        }

        /// <summary>
        /// Errors during deletion are swallowed, so the file may still exist after this returns.
        /// </summary>
        public void HapusAktivasi()
        {
            try
            {
                if (File.Exists(_file)) File.Delete(_file);
            }
            catch { }
        }

        /// <summary>
        /// Can return true for a file that fails verification, so it can disagree with Get() !=
        /// null.
        /// </summary>
        public bool FileExists() => File.Exists(_file);

        public void InitTrial(string machineKey, long expiryDate)
        {
            // Only a record that verifies blocks this; a missing, corrupt or altered file is
            // overwritten with a new trial.
            if (Get() != null) return; // already initialized

            var data = new LicenseData
            {
                MachineKey = machineKey,
                LisensiKey = "",
                ExpiryDate = expiryDate,
                IsTrial = true
            };
            data.Signature = ComputeSignature(data.MachineKey, data.LisensiKey, data.ExpiryDate, data.IsTrial);
            Save(data);
        }
    }
}
