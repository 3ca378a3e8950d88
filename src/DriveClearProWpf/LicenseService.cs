using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace DriveClearProWpf
{
    public class LicenseInfo
    {
        public string MachineId;
        public string Tier;
        public DateTime Expires;
        public bool IsPro { get { return Tier == "pro"; } }
    }

    // The local licence: a key the vendor signs for one PC, tier and expiry date.
    // Only the vendor's public key is held here, so a key can be checked but never made.
    public static class LicenseService
    {
        const string PublicKeyXml = "<RSAKeyValue><Modulus>"
            + "kZVNswct/m0TnjhEn97eFgbkb9yyjf3qVa14fa3BxGBQUf4wE2+/9Hn0nknpLWZmgnnpFwojDz3WVXtl/CWczEQ9yO8SxycMgWgW/0FL9jyl"
            + "/mYEVBoxxYZOiydxAYmbZL1pE5MGjWBmNPT+4uEbcPQAhe5EGAOp6x5SLCUnq3gTaY4rIYDmm7a7SHYW5y2XASbS8TCjRAapbFfYF/8ySbk4"
            + "PFWSTe7TSoetUYlhloZWgtu6qgq2JskqC3syUBfc0sbyvAGGMnyTHC8bKjAGunmShrJsozl133dAn48FUfYPVdWlA/qL6A4qZQ4Sj7iuiZMZ"
            + "eA32mtq+HoepnsSQxw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        static readonly string Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DriveClearPro");
        static string KeyPath { get { return Path.Combine(Dir, "license.key"); } }
        public static string AtlasKeyPath { get { return Path.Combine(Dir, "atlas.key"); } }

        // Stable id of this PC: a hash of the Windows MachineGuid (the machine name where it cannot be read).
        public static string MachineId()
        {
            string seed = null;
            try
            {
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var crypto = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    seed = crypto == null ? null : crypto.GetValue("MachineGuid") as string;
            }
            catch { }
            if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName;
            byte[] hash;
            using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.UTF8.GetBytes("ATLAS Clear|" + seed.ToUpperInvariant()));
            string hex = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            return hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
        }

        // key = base64(payload) "." base64(signature), payload = "machineId|tier|yyyy-MM-dd" signed with RSA/SHA-256.
        // Null unless the signature verifies, the key is for this PC and it has not expired.
        public static LicenseInfo ValidateKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return null;
            try
            {
                string[] parts = key.Trim().Split('.');
                if (parts.Length != 2) return null;
                byte[] payload = Convert.FromBase64String(parts[0]);
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(PublicKeyXml);
                    if (!rsa.VerifyData(payload, Convert.FromBase64String(parts[1]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return null;
                }
                string[] f = Encoding.UTF8.GetString(payload).Split('|');
                DateTime expires;
                if (f.Length != 3 || f[0] != MachineId()
                    || !DateTime.TryParseExact(f[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expires)
                    || expires < DateTime.Today) return null;
                return new LicenseInfo { MachineId = f[0], Tier = f[1], Expires = expires };
            }
            catch { return null; }
        }

        public static void SaveKey(string key)
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(KeyPath, key ?? "");
        }

        public static string LoadKey()
        {
            try { return File.Exists(KeyPath) ? File.ReadAllText(KeyPath).Trim() : ""; }
            catch { return ""; }
        }
    }
}
