using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using AtlasPlatform;

namespace DriveClearProWpf
{
    // One row of a result grid.
    public class StorageItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Kind { get; set; }          // Junk | File | Folder | AppCache | OldFile | Duplicate
        public string Path { get; set; }
        public long SizeBytes { get; set; }
        public string SizeText { get { return AtlasApp.FmtBytes(SizeBytes); } }
        public System.DateTime Modified { get; set; }
        public int Risk { get; set; }             // ClearVerdict.Level
        public bool Locked { get; set; }          // Risk 2: never touched by any action
        public string Category { get; set; }
        public string Verdict { get; set; }
        public Brush VerdictBrush { get; set; }
        public string What { get; set; }
        public string Effect { get; set; }
        public string Protection { get; set; }

        bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) return;
                _selected = value;
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Selected"));
            }
        }
    }

    // One knowledge-base target found by the Deep Clean scan.
    public class DeepRow
    {
        public ClearTarget Target;
        public List<string> Paths;
        public long Bytes;
        public bool Selected;
        public CheckBox Box;
        public TextBlock SizeTb;
    }

    // A place on a drive where space hides from a normal scan.
    public class HiddenSpot
    {
        public string Path;
        public string TitleTh, TitleEn;
        public string WhatTh, WhatEn;
        public string HowTh, HowEn;
        public bool IsImageBackup;
        public bool Exists;
        public long Bytes;                                     // -1 = could not be read
        public List<string[]> Sets = new List<string[]>();    // image backup sets: name, date, path
    }
}
