using System;
using System.IO;
using System.Threading;
using System.Windows;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // The local Pro licence and the ATLAS AI licence.
    public partial class MainWindow : AtlasApp
    {
        string _atlasKey = "";
        AtlasValidateResult _atlasResult;
        LicenseInfo _license;
        bool _licenseChecked;

        // At start: the saved ATLAS key, checked with the ATLAS server on a worker thread.
        void LoadAtlasKey()
        {
            try { if (File.Exists(LicenseService.AtlasKeyPath)) _atlasKey = File.ReadAllText(LicenseService.AtlasKeyPath).Trim(); } catch { }
            RefreshLicense();
            if (string.IsNullOrEmpty(_atlasKey)) return;
            string key = _atlasKey;
            ThreadPool.QueueUserWorkItem(delegate
            {
                var res = AtlasApiService.ValidateLicense(LicenseService.MachineId(), key);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_atlasKey != key) return;
                    _atlasResult = res;
                    if (_currentPage == "License" || _currentPage == "AiAdvisor") NavigateTo(_currentPage);
                }));
            });
        }

        void SaveAtlasKey()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LicenseService.AtlasKeyPath));
                File.WriteAllText(LicenseService.AtlasKeyPath, _atlasKey ?? "");
            }
            catch { }
        }

        // After an activation or deactivation: the stored licence is read again and AtlasAI gets the current key.
        void RefreshLicense()
        {
            _licenseChecked = false;
            AtlasAI.SetLicense(_atlasKey);
        }

        LicenseInfo GetLicense()
        {
            if (!_licenseChecked)
            {
                _license = LicenseService.ValidateKey(LicenseService.LoadKey());
                _licenseChecked = true;
            }
            return _license ?? new LicenseInfo { Tier = "free" };
        }

        bool RequirePro()
        {
            if (GetLicense().IsPro) return true;
            MessageBox.Show(T("This is a Pro feature. Activate your license to use it.", "ฟีเจอร์นี้สำหรับรุ่น Pro กรุณา Activate License ก่อนใช้งาน"), "ATLAS Clear™");
            NavigateTo("License");
            return false;
        }

        bool HasLiveAiLicense()
        {
            return _atlasResult != null && _atlasResult.Valid && _atlasResult.MachineAllowed;
        }

        bool CanUseAiAdvisor()
        {
            return GetLicense().IsPro || HasLiveAiLicense();
        }
    }
}
