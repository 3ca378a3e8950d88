using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // Members that the open issues "licence and AI" fill.
    public partial class MainWindow : AtlasApp
    {
        string _atlasKey = "";
        AtlasValidateResult _atlasResult;
        void LoadAtlasKey() { }
        void SaveAtlasKey() { }
        void RefreshLicense() { }
        LicenseInfo GetLicense() { return new LicenseInfo(); }
        bool RequirePro() { return false; }
        bool HasLiveAiLicense() { return false; }
        bool CanUseAiAdvisor() { return false; }
        void OpenAiAdvisor() { }
        string GetActionsContext() { return ""; }
    }

    public class LicenseInfo
    {
        public bool IsPro { get { return false; } }
    }

    public static class LicenseService
    {
        public static string AtlasKeyPath { get { return ""; } }
        public static string MachineId() { return ""; }
        public static LicenseInfo ValidateKey(string key) { return null; }
        public static void SaveKey(string key) { }
    }
}
