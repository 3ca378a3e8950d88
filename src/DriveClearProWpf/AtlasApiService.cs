using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using AtlasPlatform;

namespace DriveClearProWpf
{
    public static class AtlasApiService
    {
        private static string BaseUrl => (Environment.GetEnvironmentVariable("ATLAS_API_URL") ?? "https://licensing.example").TrimEnd('/');
        public const string ProductId      = "driveclear-pro";
        public const string AppVersion      = "2.2.3";

        private static T SafeGet<T>(Dictionary<string, object> d, string key, T def)
        {
            if (d == null || !d.ContainsKey(key) || d[key] == null) return def;
            try { return (T)Convert.ChangeType(d[key], typeof(T)); } catch { return def; }
        }

        /// <summary>Post JSON to Atlas and return the response body as string.</summary>
        private static string PostJson(string url, string payload)
        {
            var req = WebRequest.Create(url) as HttpWebRequest;
            req.Method      = "POST";
            req.ContentType = "application/json";
            req.Timeout     = 30000;
            byte[] buf      = Encoding.UTF8.GetBytes(payload);
            req.ContentLength = buf.Length;
            using (var s = req.GetRequestStream())
                s.Write(buf, 0, buf.Length);
            using (var resp = req.GetResponse())
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        // ── License Validation ────────────────────────────────────────────
        public static AtlasValidateResult ValidateLicense(string machineId, string licenseKey)
        {
            try
            {
                var payload = new JavaScriptSerializer().Serialize(new
                {
                    product_id  = ProductId,
                    machine_id  = machineId,
                    license_key = licenseKey,
                    version     = AppVersion
                });
                var json = PostJson(BaseUrl + "/api/license/validate", payload);
                var d    = new JavaScriptSerializer()
                            .Deserialize<Dictionary<string, object>>(json);
                return new AtlasValidateResult
                {
                    Valid          = SafeGet(d, "valid",          false),
                    Status         = SafeGet(d, "status",         ""),
                    Tier           = SafeGet(d, "tier",           "free"),
                    AiLevel        = SafeGet(d, "aiLevel",        0),
                    AiCredits      = SafeGet(d, "aiCredits",      0),
                    AiEndpoint     = SafeGet(d, "aiEndpoint",     ""),
                    TrialDaysLeft  = SafeGet(d, "trialDaysLeft",  0),
                    MachineAllowed = SafeGet(d, "machineAllowed", false),
                    ErrorMessage   = SafeGet(d, "error",          ""),
                };
            }
            catch (Exception ex)
            {
                return new AtlasValidateResult { Valid = false, ErrorMessage = ex.Message };
            }
        }

        // ── Atlas AI Chat ─────────────────────────────────────────────────
        public static AtlasAiResult AskAtlasAi(string licenseKey, string message, string context = "")
        {
            try
            {
                var payload = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
                {
                    { "message",     message    },
                    { "context",     context    },
                    { "product",     ProductId  },
                    { "language",    "TH"       },
                    { "license_key", licenseKey },
                });
                var json = PostJson(BaseUrl + "/api/ai/chat", payload);
                var d    = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                bool ok  = !d.ContainsKey("error");
                return new AtlasAiResult
                {
                    Success     = ok,
                    Reply       = SafeGet(d, "reply",        ""),
                    CreditsUsed = SafeGet(d, "credits_used", 0),
                    CreditsLeft = SafeGet(d, "credits_left", 0),
                    Error       = SafeGet(d, "error",       ""),
                };
            }
            catch (Exception ex) { return new AtlasAiResult { Success = false, Error = ex.Message }; }
        }
    }
}
