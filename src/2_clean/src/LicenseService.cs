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
            + "Z0G0pqXv1xDMjryKgVCWqRNhbwVh4Q5r2Zdg+6qlVMjtK1PXybNJa6huOtq7x93WkccSuA+lVfWI/xR90kbvbkhoqgTERFDkUtCvgkw0Bl9p"
            + "wP4FLYlkKZkCECA26DhprMhNix3qkGnlvz65UqGPyWMtywPXEQhLtMg7Q1I4AgZhGc1t9P5+owt/+MEGDvPqak3P8jKGZ0PC9dS2XP8ePfob"
            + "C+t3VP1AONE+l36Wem/HR3Q79ZS9eYVzj/EuO87jCUfQ4xX5X05P0CYaLLm8PTY4EpKLu6cbx6TyEfIuP40d54Ds1S43f2Of7FcmSbvYJ3Eo"
            + "/QqCLv2q4Hgm7Q8CIQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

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
