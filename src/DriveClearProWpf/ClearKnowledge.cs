/*
 * Holds a fixed catalogue of disk locations, each with a risk level, Thai and English
 * explanations, and environment-variable paths that may contain a * inside a segment. It also
 * classifies any path by risk and maps each level to a UI label, colour, brush and icon. Targets
 * builds the catalogue once and caches it in a static field. Index expands and resolves every
 * catalogue path against the disk as it is on the first call, and caches the result until
 * ResetIndex clears it. Explain returns a ClearVerdict from the first rule that matches. Catalogue
 * folders are checked first, then protected locations and file kinds, then personal and app-data
 * folders, and finally a conservative fallback. The Level number is the shared language between
 * the catalogue, Explain, HowText and the Verdict* helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
namespace DriveClearProWpf
{
    // ------------------------------------------------------------------
    // KNOWLEDGE BASE  = Deep Clean
    // A curated list of locations that are SAFE to clean: app caches,
    // crash dumps, logs, Windows update leftovers, browser caches, dev
    // junk. Each entry says what it is, why it grows, and what actually
    // happens if it is deleted. Everything outside this list is, by
    // design, treated as a real file and left completely alone.
    // ------------------------------------------------------------------
    public class ClearTarget
    {
        /// <summary>
        /// Explain and HowText never read Id; it only labels the entry.
        /// </summary>
        public string Id;
        public string Group;            // windows | app | browser | dev | cloud | system-cmd
        /// <summary>
        /// HowText branches on 3 (show the command) and 2 (blocked). Any other value gets the Deep
        /// Clean text. The Verdict* helpers treat every value other than 0, 1 and 2 as the command
        /// case.
        /// </summary>
        public int Level;               // 0 safe | 1 usually safe (caution) | 2 protected | 3 via-command
        public bool NeedsAdmin;
        /// <summary>
        /// Entries that leave this false are windows-old, recycle-bin, hiberfil, winsxs,
        /// restore-points, pagefile, playwright and vm-disks, so their path is the folder or file
        /// itself.
        /// </summary>
        public bool ContentsOnly;       // delete the folder's CONTENTS, not the folder itself
        /// <summary>
        /// Explain picks the Th or En member of each pair by its thai flag, so both halves of a
        /// pair are expected to be filled for every entry.
        /// </summary>
        public string TitleTh, TitleEn;
        public string WhatTh, WhatEn;   // what it is and why it exists
        public string EffectTh, EffectEn; // what really happens when you delete it
        /// <summary>
        /// Each entry goes through Expand. A pattern with * is turned into the matching existing
        /// paths by ResolvePaths, and a plain pattern is indexed as written even if it does not
        /// exist on this PC.
        /// </summary>
        public string[] Paths;          // env-var paths; supports * inside one path segment
        /// <summary>
        /// There is no English counterpart, so HowText appends this hint only when thai is true.
        /// </summary>
        public string CloseAppTh;
        /// <summary>
        /// For Level 3 entries HowText shows this joined to CmdArgs with a single space, for
        /// example "powercfg.exe /hibernate off".
        /// </summary>
        public string Cmd;              // protected/system-cmd action shown to the user
        public string CmdArgs;
        /// <summary>
        /// In the catalogue only the hiberfil entry sets this.
        /// </summary>
        public string CmdUndo;          // command that reverses the action
        /// <summary>
        /// Only the thumbcache entry sets a mask. The Paths entry is still the whole Explorer
        /// folder, so the mask narrows which files are meant, not which folder is indexed.
        /// </summary>
        public string FileMask;         // e.g. *cache_* for thumbcache
    }

    /// <summary>
    /// All members are static. The two lazily built lists below are shared by every caller in the
    /// process.
    /// </summary>
    public static class ClearKnowledge
    {
        /// <summary>
        /// Null until the first Targets call. After that it holds the one list every later call
        /// returns.
        /// </summary>
        static List<ClearTarget> _targets;
        /// <summary>
        /// Builds the catalogue on first use and returns the same list instance on every call after
        /// that. Any change a caller makes to the returned list is therefore seen by Index, Explain
        /// and every other caller.
        /// </summary>
        public static List<ClearTarget> Targets()
        {
            // The cached list is returned as is; it is never rebuilt, unlike the index.
            if (_targets != null) return _targets;
            // Entries are appended in a fixed order. Index keeps this order, and Explain returns
            // the first key that contains the path, so an earlier entry wins if two paths ever
            // overlap.
            var t = new List<ClearTarget>();
            // ---------- WINDOWS CORE ----------
            t.Add(new ClearTarget { Id = "user-temp", Group = "windows", Level = 0, ContentsOnly = true,
                TitleTh = "ไฟล์ชั่วคราวของผู้ใช้", TitleEn = "User temp files",
                WhatTh = "ที่พักไฟล์ระหว่างที่โปรแกรมทำงาน เช่น ตอนติดตั้งโปรแกรม แตกไฟล์ ZIP หรือเซฟงานอัตโนมัติ ปกติโปรแกรมควรลบเองแต่ส่วนใหญ่ลืมลบ",
                WhatEn = "Scratch space apps use while working; most apps never clean it up",
                EffectTh = "ไม่มีผลกับงานของคุณ Windows สร้างใหม่ให้เองทันทีที่ต้องใช้",
                EffectEn = "No effect — Windows recreates it on demand",
                Paths = new[] { "%TEMP%" } });
            // NeedsAdmin only changes the text HowText produces here. The folder lives under the
            // Windows directory, but Explain matches the index before its Windows-folder rule, so
            // this entry keeps Level 0.
            t.Add(new ClearTarget { Id = "windows-temp", Group = "windows", Level = 0, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "ไฟล์ชั่วคราวของ Windows", TitleEn = "Windows temp files",
                WhatTh = "ที่พักไฟล์ของตัว Windows เอง มักค้างจากการอัปเดตหรือติดตั้งไดรเวอร์",
                WhatEn = "Windows' own scratch folder, usually left over from updates and driver installs",
                EffectTh = "ไม่มีผลกับงานของคุณ ระบบสร้างใหม่เองได้",
                EffectEn = "No effect — recreated automatically",
                Paths = new[] { "%WINDIR%\\Temp" } });
            // Same pattern as windows-temp: a folder under %WINDIR% whose contents are cleanable.
            // It gets Level 0 because the index check runs before the protected-Windows rule.
            t.Add(new ClearTarget { Id = "wu-download", Group = "windows", Level = 0, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "ตัวติดตั้ง Windows Update ที่ใช้เสร็จแล้ว", TitleEn = "Used Windows Update installers",
                WhatTh = "ไฟล์ติดตั้งอัปเดตที่ Windows โหลดมาแล้วติดตั้งไปเรียบร้อย แต่ไม่ได้ลบทิ้ง สะสมได้หลาย GB",
                WhatEn = "Update packages already installed but never deleted; often several GB",
                EffectTh = "อัปเดตที่ติดตั้งไปแล้วยังอยู่ครบ ไม่ถูกถอนออก ถ้ามีอัปเดตใหม่ Windows โหลดมาใหม่เอง",
                EffectEn = "Installed updates stay; Windows re-downloads only if needed",
                Paths = new[] { "%WINDIR%\\SoftwareDistribution\\Download" } });
            // Two paths share one entry. Index adds both expanded paths paired with this same
            // target, so Explain gives one verdict for either location.
            t.Add(new ClearTarget { Id = "delivery-opt", Group = "windows", Level = 0, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "แคชแจกจ่ายอัปเดต (Delivery Optimization)", TitleEn = "Delivery Optimization cache",
                WhatTh = "สำเนาไฟล์อัปเดตที่เครื่องคุณเก็บไว้เผื่อแบ่งให้เครื่องอื่นในวงเดียวกันโหลดต่อ",
                WhatEn = "Copies of update files kept to share with other PCs on your network",
                EffectTh = "ไม่กระทบการอัปเดตของเครื่องคุณเลย",
                EffectEn = "Does not affect your own updates",
                Paths = new[] { "%WINDIR%\\SoftwareDistribution\\DeliveryOptimization",
                                "%PROGRAMDATA%\\Microsoft\\Network\\Downloader" } });
            // This is a literal C: path with no variable, so it is indexed only for the C: drive.
            // Without ContentsOnly and at Level 1, the whole folder is the unit and the label
            // reads "Check first".
            t.Add(new ClearTarget { Id = "windows-old", Group = "windows", Level = 1, NeedsAdmin = true,
                TitleTh = "Windows.old (Windows ตัวเก่า)", TitleEn = "Windows.old",
                WhatTh = "สำเนา Windows เวอร์ชันก่อนหน้า เก็บไว้เผื่อย้อนกลับหลังอัปเกรดเวอร์ชันใหญ่ ปกติกินพื้นที่ 10-30 GB",
                WhatEn = "Your previous Windows install, kept so you can roll back after a major upgrade",
                EffectTh = "ลบแล้ว 'ย้อนกลับไป Windows ตัวเก่า' จะทำไม่ได้อีก แต่เครื่องปัจจุบันใช้งานได้ปกติทุกอย่าง",
                EffectEn = "You lose the ability to roll back to the previous Windows; current system unaffected",
                Paths = new[] { "C:\\Windows.old" } });
            // Both a per-user and a machine-wide folder are listed. Each becomes its own index key
            // pointing at this entry.
            t.Add(new ClearTarget { Id = "wer", Group = "windows", Level = 0, ContentsOnly = true,
                TitleTh = "รายงานโปรแกรมแครช", TitleEn = "Crash reports",
                WhatTh = "บันทึกตอนโปรแกรมเด้งปิด เก็บไว้ให้ Microsoft วิเคราะห์ ไม่มีประโยชน์กับผู้ใช้ทั่วไป",
                WhatEn = "Logs written when apps crash, for Microsoft diagnostics",
                EffectTh = "ไม่มีผลใดๆ กับการใช้งาน",
                EffectEn = "No impact",
                Paths = new[] { "%LOCALAPPDATA%\\Microsoft\\Windows\\WER", "%PROGRAMDATA%\\Microsoft\\Windows\\WER" } });
            // This folder-level entry comes before Explain's generic .dmp rule. Dumps inside it
            // get this entry's wording and Level 0 through the index match.
            t.Add(new ClearTarget { Id = "crashdumps", Group = "windows", Level = 0, ContentsOnly = true,
                TitleTh = "ไฟล์ Dump ตอนโปรแกรมพัง", TitleEn = "Crash dumps",
                WhatTh = "ภาพหน่วยความจำของโปรแกรมที่พัง ไฟล์ละหลายร้อย MB ได้ ใช้เฉพาะนักพัฒนาไล่บั๊ก",
                WhatEn = "Memory snapshots of crashed apps — only useful to developers",
                EffectTh = "ไม่มีผลใดๆ กับการใช้งาน",
                EffectEn = "No impact",
                Paths = new[] { "%LOCALAPPDATA%\\CrashDumps" } });
            // The index key is the whole Explorer folder, so Explain reports thumbcache for
            // anything under %LOCALAPPDATA%\Microsoft\Windows\Explorer. The FileMask narrows only
            // the files meant for cleaning.
            t.Add(new ClearTarget { Id = "thumbcache", Group = "windows", Level = 0, ContentsOnly = true, FileMask = "*cache_*.db",
                TitleTh = "แคชรูปย่อ / ไอคอน", TitleEn = "Thumbnail & icon cache",
                WhatTh = "รูปย่อของภาพและวิดีโอที่ Windows จำไว้ให้เปิดโฟลเดอร์เร็วขึ้น",
                WhatEn = "Cached thumbnails so folders open faster",
                EffectTh = "เปิดโฟลเดอร์รูปครั้งแรกจะช้าลงนิดหน่อยเพราะต้องสร้างรูปย่อใหม่ รูปจริงไม่หาย",
                EffectEn = "Folders rebuild thumbnails once; your actual photos are untouched",
                Paths = new[] { "%LOCALAPPDATA%\\Microsoft\\Windows\\Explorer" } });
            // Because this is indexed, INetCache resolves here before Explain's generic
            // cache-segment heuristic. This entry's own text is shown rather than the generic
            // "Application cache".
            t.Add(new ClearTarget { Id = "inetcache", Group = "windows", Level = 0, ContentsOnly = true,
                TitleTh = "แคชอินเทอร์เน็ตของระบบ", TitleEn = "System internet cache",
                WhatTh = "ไฟล์เว็บที่ Windows และโปรแกรมที่ฝังหน้าเว็บโหลดเก็บไว้",
                WhatEn = "Web files cached by Windows and apps that embed web views",
                EffectTh = "เว็บ/หน้าต่างในโปรแกรมโหลดช้าลงครั้งแรกเท่านั้น",
                EffectEn = "Only makes the first load slower",
                Paths = new[] { "%LOCALAPPDATA%\\Microsoft\\Windows\\INetCache" } });
            // It precedes both the Windows-folder rule and the generic log rule in Explain, so it
            // gets Level 0 with its troubleshooting caveat.
            t.Add(new ClearTarget { Id = "win-logs", Group = "windows", Level = 0, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "บันทึกการทำงานของ Windows (Logs)", TitleEn = "Windows logs",
                WhatTh = "ไฟล์บันทึกเหตุการณ์ระหว่างติดตั้ง/อัปเดต เก็บไว้เพื่อไล่ปัญหา",
                WhatEn = "Setup and update logs kept for troubleshooting",
                EffectTh = "ไม่กระทบการทำงาน แต่ถ้าเครื่องกำลังมีปัญหาอยู่ ควรเก็บไว้ให้ช่างดูก่อน",
                EffectEn = "No functional impact, but keep them if a technician is diagnosing an issue",
                Paths = new[] { "%WINDIR%\\Logs" } });
            // Level 1 here becomes "Check first" in VerdictLabel and amber in VerdictColor, even
            // though the folder sits under %WINDIR%.
            t.Add(new ClearTarget { Id = "prefetch", Group = "windows", Level = 1, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "Prefetch (ตัวช่วยเปิดโปรแกรมเร็ว)", TitleEn = "Prefetch",
                WhatTh = "บันทึกว่าโปรแกรมที่คุณใช้บ่อยต้องโหลดอะไรบ้าง เพื่อเปิดครั้งต่อไปให้ไวขึ้น ปกติเล็กมาก",
                WhatEn = "Records what your frequent apps load so they start faster",
                EffectTh = "โปรแกรมจะเปิดช้าลงเล็กน้อยช่วงแรก แล้วกลับมาเร็วเหมือนเดิมเอง ได้พื้นที่คืนน้อย",
                EffectEn = "Apps start slightly slower until it rebuilds; frees very little space",
                Paths = new[] { "%WINDIR%\\Prefetch" } });
            // The path is nested under ProgramData. The index key matches only the Results folder
            // and what lies beneath it, not the rest of the Defender directory.
            t.Add(new ClearTarget { Id = "defender-history", Group = "windows", Level = 0, ContentsOnly = true, NeedsAdmin = true,
                TitleTh = "ประวัติการสแกนไวรัส Defender", TitleEn = "Defender scan history",
                WhatTh = "ประวัติผลสแกนเก่าของ Windows Defender",
                WhatEn = "Old Windows Defender scan history",
                EffectTh = "การป้องกันไวรัสยังทำงานปกติ หายแค่ประวัติเก่า",
                EffectEn = "Protection keeps working; only old history is removed",
                Paths = new[] { "%PROGRAMDATA%\\Microsoft\\Windows Defender\\Scans\\History\\Results" } });
            // A literal C: path without ContentsOnly, so the bin folder itself is the target, and
            // only on drive C:.
            t.Add(new ClearTarget { Id = "recycle-bin", Group = "windows", Level = 0,
                TitleTh = "ถังขยะ Windows", TitleEn = "Recycle Bin",
                WhatTh = "ไฟล์ที่คุณลบไปแล้วแต่ยังไม่ถูกล้างจริง ยังกินพื้นที่เต็มๆ อยู่",
                WhatEn = "Files you deleted that still occupy full disk space",
                EffectTh = "ไฟล์ในถังขยะจะหายถาวร กู้คืนไม่ได้อีก — เปิดดูก่อนล้างถ้าไม่แน่ใจ",
                EffectEn = "Deleted permanently — check the bin first if unsure",
                Paths = new[] { "C:\\$Recycle.Bin" } });

            // ---------- PROTECTED / VIA COMMAND ----------
            t.Add(new ClearTarget { Id = "hiberfil", Group = "system-cmd", Level = 3, NeedsAdmin = true,
                TitleTh = "hiberfil.sys (ไฟล์จำศีล)", TitleEn = "hiberfil.sys (hibernation file)",
                WhatTh = "ที่เก็บทุกอย่างในหน่วยความจำตอนสั่ง 'จำศีล' และเป็นตัวที่ทำให้เปิดเครื่องเร็ว (Fast Startup) ขนาดประมาณ 40% ของแรม",
                WhatEn = "Stores your entire RAM when hibernating; also powers Fast Startup. About 40% of RAM in size",
                EffectTh = "เมนู 'จำศีล' จะหายไป และเปิดเครื่องช้าลงประมาณ 2-3 วินาที เปิดกลับคืนได้ตลอดเวลา",
                EffectEn = "Hibernate option disappears and boot is a few seconds slower; fully reversible",
                Paths = new[] { "C:\\hiberfil.sys" },
                Cmd = "powercfg.exe", CmdArgs = "/hibernate off", CmdUndo = "powercfg /hibernate on" });
            // Level 3, so HowText tells the user to run "dism.exe /online /cleanup-image
            // /startcomponentcleanup" instead of deleting. The path is listed only so Explain can
            // recognise the folder.
            t.Add(new ClearTarget { Id = "winsxs", Group = "system-cmd", Level = 3, NeedsAdmin = true,
                TitleTh = "WinSxS (คลังไฟล์อะไหล่ของ Windows)", TitleEn = "WinSxS component store",
                WhatTh = "คลังชิ้นส่วนของ Windows ทุกเวอร์ชันที่เคยติดตั้ง ห้ามลบด้วยมือเด็ดขาด แต่สั่งให้ Windows เก็บกวาดรุ่นเก่าออกได้",
                WhatEn = "Windows' component store — never delete manually, but Windows can prune old versions",
                EffectTh = "Windows จะลบชิ้นส่วนรุ่นเก่าที่ไม่ใช้แล้วออก คืนพื้นที่ได้ 2-8 GB (ใช้เวลา 5-20 นาที)",
                EffectEn = "Windows prunes superseded components, typically freeing 2-8 GB",
                Paths = new[] { "%WINDIR%\\WinSxS" },
                Cmd = "dism.exe", CmdArgs = "/online /cleanup-image /startcomponentcleanup" });
            // The arguments name drive C: explicitly, matching the single literal path. Other
            // drives' restore data are not described by this entry.
            t.Add(new ClearTarget { Id = "restore-points", Group = "system-cmd", Level = 3, NeedsAdmin = true,
                TitleTh = "จุดคืนค่าระบบ (System Restore)", TitleEn = "System restore points",
                WhatTh = "สำเนาสถานะเครื่องที่ Windows แอบเก็บไว้ให้ย้อนเวลาเมื่อเครื่องมีปัญหา กินได้ถึง 10% ของไดรฟ์",
                WhatEn = "Snapshots Windows keeps so you can roll back a broken system; up to 10% of the drive",
                EffectTh = "จุดคืนค่าเก่าจะหาย เหลือเฉพาะจุดล่าสุด ถ้าเครื่องกำลังมีปัญหาอยู่ อย่าเพิ่งทำ",
                EffectEn = "Old restore points are removed, keeping only the newest one",
                Paths = new[] { "C:\\System Volume Information" },
                Cmd = "vssadmin.exe", CmdArgs = "delete shadows /for=C: /oldest /quiet" });
            // Level 2 and no Cmd, so HowText returns the protected, blocked message. Both page
            // files are indexed as literal C: paths.
            t.Add(new ClearTarget { Id = "pagefile", Group = "system-cmd", Level = 2,
                TitleTh = "pagefile.sys / swapfile.sys", TitleEn = "pagefile.sys / swapfile.sys",
                WhatTh = "หน่วยความจำสำรองบนดิสก์ Windows ใช้เมื่อแรมเต็ม จำเป็นต่อการทำงานของเครื่อง",
                WhatEn = "Virtual memory Windows uses when RAM fills up — required for stability",
                EffectTh = "ห้ามลบ ถ้าปิดทิ้งโปรแกรมหนักๆ จะเด้งปิดและเครื่องอาจค้าง Windows จัดการขนาดเองอยู่แล้ว",
                EffectEn = "Do not remove — apps will crash under memory pressure. Windows manages the size",
                Paths = new[] { "C:\\pagefile.sys", "C:\\swapfile.sys" } });

            // ---------- BROWSERS ----------
            t.Add(new ClearTarget { Id = "chrome-cache", Group = "browser", Level = 0, ContentsOnly = true, CloseAppTh = "ปิด Chrome ก่อน",
                TitleTh = "แคช Google Chrome", TitleEn = "Google Chrome cache",
                WhatTh = "สำเนารูป วิดีโอ และสคริปต์ของเว็บที่คุณเปิด เก็บไว้ให้เข้าเว็บเดิมเร็วขึ้น ยิ่งใช้หลายโปรไฟล์ยิ่งบวมเร็ว",
                WhatEn = "Copies of images and scripts from sites you visit, one set per Chrome profile",
                EffectTh = "รหัสผ่าน บุ๊กมาร์ก และการล็อกอินยังอยู่ครบ แค่เข้าเว็บครั้งแรกช้าลงนิดเดียว",
                EffectEn = "Passwords, bookmarks and logins are kept; sites just reload once",
                Paths = new[] { "%LOCALAPPDATA%\\Google\\Chrome\\User Data\\*\\Cache",
                                "%LOCALAPPDATA%\\Google\\Chrome\\User Data\\*\\Code Cache",
                                "%LOCALAPPDATA%\\Google\\Chrome\\User Data\\*\\GPUCache",
                                "%LOCALAPPDATA%\\Google\\Chrome\\User Data\\*\\Service Worker\\CacheStorage" } });
            // Each path has a * in the profile segment. ResolvePaths matches it against every
            // existing directory under User Data, so each profile's cache becomes a separate index
            // key, and a profile created later appears only after ResetIndex.
            t.Add(new ClearTarget { Id = "edge-cache", Group = "browser", Level = 0, ContentsOnly = true, CloseAppTh = "ปิด Edge ก่อน",
                TitleTh = "แคช Microsoft Edge", TitleEn = "Microsoft Edge cache",
                WhatTh = "แคชเว็บของ Edge ทำงานแบบเดียวกับ Chrome",
                WhatEn = "Edge's web cache, same idea as Chrome",
                EffectTh = "รหัสผ่านและบุ๊กมาร์กยังอยู่ครบ",
                EffectEn = "Passwords and bookmarks are kept",
                Paths = new[] { "%LOCALAPPDATA%\\Microsoft\\Edge\\User Data\\*\\Cache",
                                "%LOCALAPPDATA%\\Microsoft\\Edge\\User Data\\*\\Code Cache",
                                "%LOCALAPPDATA%\\Microsoft\\Edge\\User Data\\*\\GPUCache" } });
            // Firefox profile folders are matched by the * segment in the same way as the Chromium
            // browsers, and only the cache2 subfolder of each is indexed.
            t.Add(new ClearTarget { Id = "firefox-cache", Group = "browser", Level = 0, ContentsOnly = true, CloseAppTh = "ปิด Firefox ก่อน",
                TitleTh = "แคช Firefox", TitleEn = "Firefox cache",
                WhatTh = "แคชเว็บของ Firefox",
                WhatEn = "Firefox web cache",
                EffectTh = "รหัสผ่านและบุ๊กมาร์กยังอยู่ครบ",
                EffectEn = "Passwords and bookmarks are kept",
                Paths = new[] { "%LOCALAPPDATA%\\Mozilla\\Firefox\\Profiles\\*\\cache2" } });

            // ---------- APPS ----------
            t.Add(new ClearTarget { Id = "line-cache", Group = "app", Level = 0, ContentsOnly = true, CloseAppTh = "ปิด LINE ก่อน",
                TitleTh = "แคช LINE (รูป/วิดีโอในแชท)", TitleEn = "LINE cache",
                WhatTh = "รูป วิดีโอ และสติกเกอร์จากแชทที่ LINE โหลดมาเก็บไว้ในเครื่อง โตขึ้นเรื่อยๆ ไม่มีวันหยุด",
                WhatEn = "Photos, videos and stickers LINE downloaded from your chats",
                EffectTh = "ข้อความไม่หาย แต่รูป/วิดีโอเก่าในแชทจะต้องโหลดใหม่ และของที่เกิน 14 วันอาจโหลดไม่ได้อีก — เซฟรูปสำคัญไว้ก่อน",
                EffectEn = "Messages stay, but old media must re-download and items older than ~14 days may be gone",
                Paths = new[] { "%LOCALAPPDATA%\\LINE\\Cache" } });
            // The * expands to every installed package folder that has a LocalCache or TempState
            // subfolder. On a PC with many Store apps this can add many index entries.
            t.Add(new ClearTarget { Id = "store-app-cache", Group = "app", Level = 0, ContentsOnly = true,
                TitleTh = "แคชแอปจาก Microsoft Store", TitleEn = "Store app cache",
                WhatTh = "ที่พักข้อมูลของแอปที่ติดตั้งจาก Microsoft Store (เช่น Claude, Clipchamp) บางตัวสะสมได้เป็นสิบ GB",
                WhatEn = "Local cache of Microsoft Store apps; some grow into tens of GB",
                EffectTh = "การล็อกอินและงานที่เซฟไว้บนคลาวด์ยังอยู่ แอปจะสร้างแคชใหม่เองตอนเปิดครั้งต่อไป",
                EffectEn = "Logins and cloud-saved work remain; the app rebuilds its cache on next launch",
                Paths = new[] { "%LOCALAPPDATA%\\Packages\\*\\LocalCache", "%LOCALAPPDATA%\\Packages\\*\\TempState" } });
            // Seven literal paths, each indexed even if that app is not installed. Explain still
            // recognises the location if the app is installed later.
            t.Add(new ClearTarget { Id = "chat-app-cache", Group = "app", Level = 0, ContentsOnly = true, CloseAppTh = "ปิดแอปแชทก่อน",
                TitleTh = "แคช Teams / Slack / Discord / Zoom", TitleEn = "Teams / Slack / Discord / Zoom cache",
                WhatTh = "ไฟล์แนบ รูป และหน้าจอที่แอปแชทโหลดมาแสดง",
                WhatEn = "Attachments and images these chat apps cached locally",
                EffectTh = "ประวัติแชทอยู่บนเซิร์ฟเวอร์ ไม่หาย แค่โหลดใหม่ตอนเปิดดู",
                EffectEn = "Chat history lives on the server and is not affected",
                Paths = new[] { "%APPDATA%\\Microsoft\\Teams\\Cache", "%APPDATA%\\Microsoft\\Teams\\Service Worker\\CacheStorage",
                                "%APPDATA%\\Slack\\Cache", "%APPDATA%\\discord\\Cache", "%APPDATA%\\discord\\Code Cache",
                                "%APPDATA%\\Zoom\\data\\Cache", "%LOCALAPPDATA%\\Zoom\\Cache" } });
            // Level 1 with ContentsOnly: the contents can be cleaned, but the verdict asks the
            // user to check first.
            t.Add(new ClearTarget { Id = "media-cache", Group = "app", Level = 1, CloseAppTh = "ปิดโปรแกรมตัดต่อก่อน", ContentsOnly = true,
                TitleTh = "แคชโปรแกรมตัดต่อ (Adobe / CapCut / Wondershare)", TitleEn = "Video editor cache",
                WhatTh = "ไฟล์พรีวิวและไฟล์แปลงร่างของคลิปที่ใช้ตัดต่อ ทำให้เลื่อนไทม์ไลน์ลื่น ไฟล์ใหญ่มาก",
                WhatEn = "Preview and conformed media files that make timelines scrub smoothly",
                EffectTh = "โปรเจกต์และคลิปต้นฉบับไม่หาย แต่เปิดโปรเจกต์เก่าครั้งแรกจะช้าเพราะต้องสร้างพรีวิวใหม่",
                EffectEn = "Projects and source clips are safe; old projects rebuild previews on open",
                Paths = new[] { "%APPDATA%\\Adobe\\Common\\Media Cache Files", "%APPDATA%\\Adobe\\Common\\Media Cache",
                                "%LOCALAPPDATA%\\CapCut\\User Data\\Cache", "%LOCALAPPDATA%\\Wondershare\\Cache",
                                "%APPDATA%\\Wondershare\\Cache" } });
            // Each * matches a MetaQuotes terminal folder. The three patterns cover the terminal
            // logs and the MQL5 and MQL4 log folders inside each terminal.
            t.Add(new ClearTarget { Id = "mt-logs", Group = "app", Level = 1, ContentsOnly = true,
                TitleTh = "บันทึกของ MetaTrader", TitleEn = "MetaTrader logs",
                WhatTh = "ล็อกการเทรดและข้อมูลราคาย้อนหลังที่โปรแกรมเทรดเก็บไว้",
                WhatEn = "Trading logs and historical tick data kept by MetaTrader",
                EffectTh = "บัญชีและ EA ไม่หาย แต่กราฟย้อนหลังจะต้องโหลดใหม่จากโบรกเกอร์",
                EffectEn = "Accounts and EAs are safe; history re-downloads from the broker",
                Paths = new[] { "%APPDATA%\\MetaQuotes\\Terminal\\*\\logs", "%APPDATA%\\MetaQuotes\\Terminal\\*\\MQL5\\Logs",
                                "%APPDATA%\\MetaQuotes\\Terminal\\*\\MQL4\\Logs" } });

            // ---------- DEVELOPER ----------
            t.Add(new ClearTarget { Id = "npm-cache", Group = "dev", Level = 0, ContentsOnly = true,
                TitleTh = "แคช npm", TitleEn = "npm cache",
                WhatTh = "สำเนาแพ็กเกจ JavaScript ทุกตัวที่เคยติดตั้ง เก็บไว้ให้ติดตั้งซ้ำได้เร็ว โตไม่มีเพดาน",
                WhatEn = "Every JavaScript package ever installed, kept to speed up re-installs; grows without limit",
                EffectTh = "โปรเจกต์ที่ติดตั้งไว้แล้วยังทำงานปกติ แค่ครั้งหน้าที่ npm install จะช้าลงเพราะโหลดใหม่",
                EffectEn = "Installed projects keep working; the next npm install just re-downloads",
                Paths = new[] { "%LOCALAPPDATA%\\npm-cache", "%APPDATA%\\npm-cache" } });
            // %USERPROFILE% expands to the profile root, so these keys sit outside AppData and are
            // found only through this index entry.
            t.Add(new ClearTarget { Id = "gradle-cache", Group = "dev", Level = 0, ContentsOnly = true,
                TitleTh = "แคช Gradle (บิลด์แอป Android)", TitleEn = "Gradle build cache",
                WhatTh = "ไลบรารีและผลบิลด์ที่ Android Studio เก็บไว้ให้บิลด์ครั้งต่อไปเร็วขึ้น กินหลาย GB เสมอ",
                WhatEn = "Libraries and build outputs Android Studio caches to speed up rebuilds",
                EffectTh = "โค้ดไม่หาย แต่บิลด์แอปครั้งต่อไปจะช้ากว่าปกติเพราะต้องโหลดไลบรารีใหม่",
                EffectEn = "Source code is untouched; the next build is slower while it re-downloads",
                Paths = new[] { "%USERPROFILE%\\.gradle\\caches", "%USERPROFILE%\\.gradle\\wrapper\\dists" } });
            // Four unrelated caches share one entry and one verdict. Any of the four paths
            // produces the same title and text.
            t.Add(new ClearTarget { Id = "pip-yarn-cache", Group = "dev", Level = 0, ContentsOnly = true,
                TitleTh = "แคช pip / Yarn / NuGet", TitleEn = "pip / Yarn / NuGet cache",
                WhatTh = "สำเนาแพ็กเกจของ Python, Yarn และ .NET ที่เคยติดตั้ง",
                WhatEn = "Cached Python, Yarn and .NET packages",
                EffectTh = "โปรเจกต์เดิมยังทำงานปกติ ครั้งหน้าติดตั้งใหม่จะช้าลงเท่านั้น",
                EffectEn = "Existing projects keep working; next install re-downloads",
                Paths = new[] { "%LOCALAPPDATA%\\pip\\Cache", "%LOCALAPPDATA%\\Yarn\\Cache",
                                "%LOCALAPPDATA%\\NuGet\\v3-cache", "%USERPROFILE%\\.nuget\\packages\\.tools" } });
            // No ContentsOnly, so the whole downloaded-browser folders are the target. Level 1
            // shows "Check first".
            t.Add(new ClearTarget { Id = "playwright", Group = "dev", Level = 1,
                TitleTh = "เบราว์เซอร์ทดสอบ Playwright / Puppeteer", TitleEn = "Playwright / Puppeteer browsers",
                WhatTh = "ชุดเบราว์เซอร์เต็มตัวที่เครื่องมือทดสอบโหลดมาเก็บไว้ ชุดละหลายร้อย MB",
                WhatEn = "Full browser builds downloaded by test tools, hundreds of MB each",
                EffectTh = "ถ้ายังต้องรันเทสต์ จะต้องโหลดใหม่ตอนรันครั้งแรก",
                EffectEn = "Test runs will re-download the browsers on next use",
                Paths = new[] { "%LOCALAPPDATA%\\ms-playwright", "%LOCALAPPDATA%\\puppeteer" } });
            // The first pattern ends in a file name after a * segment. ResolvePaths expands the *
            // to package folders and then keeps ext4.vhdx only where that file exists. Level 2
            // makes these protected.
            t.Add(new ClearTarget { Id = "vm-disks", Group = "dev", Level = 2,
                TitleTh = "ดิสก์เสมือน WSL / Docker (.vhdx)", TitleEn = "WSL / Docker virtual disks",
                WhatTh = "ไฟล์เดียวที่เก็บ Linux ทั้งระบบหรือคอนเทนเนอร์ทั้งหมดของคุณ ขนาดมักหลายสิบ GB",
                WhatEn = "A single file holding your entire Linux system or all Docker containers",
                EffectTh = "ห้ามลบเด็ดขาด ข้อมูลใน Linux/คอนเทนเนอร์จะหายทั้งหมด ให้บีบขนาดจากในตัวโปรแกรมแทน",
                EffectEn = "Never delete — you lose everything inside. Compact it from the tool instead",
                Paths = new[] { "%LOCALAPPDATA%\\Packages\\*\\LocalState\\ext4.vhdx", "%LOCALAPPDATA%\\Docker\\wsl" } });

            // Stored only after every entry is added. A second call takes the early return and
            // never repeats this work.
            _targets = t;
            return t;
        }

        // ------------------ PATH UTILITIES ------------------
        public static string Expand(string p)
        {
            // Null and empty both become "", so callers can call IndexOf on the result without a
            // null check.
            if (string.IsNullOrEmpty(p)) return "";
            // Variables not defined in this process's environment are left in the text unchanged,
            // so the path then simply fails the existence checks later.
            return Environment.ExpandEnvironmentVariables(p);
        }
        // expand a path that may contain * within a segment
        public static List<string> ResolvePaths(string pattern)
        {
            // Returns only paths that exist. The list is empty when nothing matches or every
            // branch failed, never null.
            var result = new List<string>();
            string p = Expand(pattern);
            // With no wildcard there is nothing to walk. The expanded path is returned if it
            // exists as a folder or a file, otherwise the list is empty.
            if (p.IndexOf('*') < 0)
            {
                if (Directory.Exists(p) || File.Exists(p)) result.Add(p);
                return result;
            }
            // walk segment by segment; files are matched only in the last segment
            string[] seg = p.Split(new[] { '\\' });
            // Holds every partial path that has matched so far. Each loop pass replaces it with
            // the matches one segment deeper.
            var cur = new List<string>();
            // A drive segment such as "C:" becomes "C:\", so Path.Combine builds "C:\Users" rather
            // than the drive-relative "C:Users". An empty first segment, from a path that starts
            // with a backslash, starts from "\".
            cur.Add(seg[0].Length == 0 ? "\\" : seg[0] + "\\");
            for (int i = 1; i < seg.Length; i++)
            {
                string s = seg[i];
                // Empty segments come from doubled or trailing backslashes and add no level.
                if (s.Length == 0) continue;
                var next = new List<string>();
                foreach (var c in cur)
                {
                    try
                    {
                        // A wildcard segment is matched against child names of each current
                        // folder. A literal segment is only checked for existence.
                        if (s.IndexOf('*') >= 0)
                        {
                            // A partial path may be a file that matched an earlier literal
                            // segment. This skips it instead of letting GetDirectories throw.
                            if (!Directory.Exists(c)) continue;
                            // Directories match at every wildcard level, so the walk can keep
                            // descending from them.
                            foreach (var d in Directory.GetDirectories(c, s)) next.Add(d);
                            // Files can only be the final component; a file match in a middle
                            // segment could not be descended into.
                            if (i == seg.Length - 1)
                                foreach (var f in Directory.GetFiles(c, s)) next.Add(f);
                        }
                        else
                        {
                            // Literal segments are joined and kept only if the result exists as a
                            // folder or a file. In the Chrome example, a profile without a Cache
                            // subfolder is dropped here.
                            string join = Path.Combine(c, s);
                            if (Directory.Exists(join) || File.Exists(join)) next.Add(join);
                        }
                    }
                    catch { }
                }
                cur = next;
                // Once no branch survives, deeper segments cannot match, so the loop stops and the
                // result is empty.
                if (cur.Count == 0) break;
            }
            // Whatever survived the last segment is the answer: every existing path that fits the
            // whole pattern.
            result.AddRange(cur);
            return result;
        }

        // ------------------ EXPLAINABILITY ENGINE ------------------
        // Every known path, paired with its ClearTarget so Explain(path) can
        // answer: what folder is this, what depends on it, how to clean it, what's the effect.
        static List<KeyValuePair<string, ClearTarget>> _index;
        /// <summary>
        /// Only the index is dropped. The catalogue list stays cached, and the next Index call
        /// re-resolves every wildcard against the disk as it is then.
        /// </summary>
        public static void ResetIndex() { _index = null; }

        /// <summary>
        /// Flattens the catalogue into (path, entry) pairs in catalogue order. Explain scans these
        /// in order and uses the first key that equals or contains the path it is given.
        /// </summary>
        public static List<KeyValuePair<string, ClearTarget>> Index()
        {
            // Built once and reused until ResetIndex. Folders created after the first build are
            // missing from wildcard expansions until then.
            if (_index != null) return _index;
            var idx = new List<KeyValuePair<string, ClearTarget>>();
            foreach (var ct in Targets())
            {
                foreach (var pat in ct.Paths)
                {
                    try
                    {
                        string ep = Expand(pat);
                        // The test runs on the expanded text, but the raw pattern goes to
                        // ResolvePaths, which expands it again itself. A wildcard pattern adds one
                        // pair per existing match, possibly none.
                        if (ep.IndexOf('*') >= 0)
                            foreach (var r in ResolvePaths(pat)) idx.Add(new KeyValuePair<string, ClearTarget>(r, ct));
                        else
                            idx.Add(new KeyValuePair<string, ClearTarget>(ep, ct));
                    }
                    catch { }
                }
            }
            // Cached only after every entry has been processed, so a half-built list is never
            // stored.
            _index = idx;
            return _index;
        }
        // size without following junctions
        public static long MeasureSize(string path)
        {
            // A file is measured by its length directly. Any error while checking or reading it
            // yields 0.
            try { if (File.Exists(path)) return new FileInfo(path).Length; }
            catch { return 0; }
            // A path that is neither a file nor a folder, or cannot be checked, measures 0.
            try { if (!Directory.Exists(path)) return 0; }
            catch { return 0; }
            long total = 0;
            // An explicit stack replaces recursion, so very deep trees cannot exhaust the call
            // stack. The walk is depth-first.
            var st = new Stack<string>();
            st.Push(path);
            while (st.Count > 0)
            {
                // Each popped folder is checked for being a reparse point before it is entered,
                // including the starting folder itself.
                string dir = st.Pop();
                try
                {
                    var at = File.GetAttributes(dir);
                    // Junctions and directory links are skipped whole. Their targets, often
                    // counted elsewhere, are not added in again, and loops through links cannot
                    // occur. A root that is a junction therefore measures 0.
                    if ((at & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) continue;
                }
                catch { continue; }
                // Sums logical file lengths, not space allocated on disk. A file that vanishes or
                // denies access is skipped while the rest of the folder still counts.
                try { foreach (var f in Directory.GetFiles(dir)) { try { total += new FileInfo(f).Length; } catch { } } } catch { }
                // Subfolders are pushed unchecked; the reparse test happens when each is popped. A
                // folder that cannot be listed contributes nothing further.
                try { foreach (var d in Directory.GetDirectories(dir)) st.Push(d); } catch { }
            }
            return total;
        }
        // true when path equals root or lives underneath it
        internal static bool Under(string path, string root)
        {
            // Null or empty on either side is never "under" anything. This also covers special
            // folders that GetFolderPath reports as "".
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root)) return false;
            // Trailing backslashes are trimmed, so "C:\Temp\" and "C:\Temp" compare equal.
            string pt = path.TrimEnd('\\'), rt = root.TrimEnd('\\');
            // A root that was only backslashes trims to nothing and matches nothing.
            if (rt.Length == 0) return false;
            // The comparison ignores case. A separator is required after the root, so
            // "C:\Windows\System32" is under "C:\Windows", but "C:\WindowsApps" is not. For root
            // "C:\", trimmed to "C:", any "C:\…" path matches.
            return string.Equals(pt, rt, StringComparison.OrdinalIgnoreCase)
                || pt.StartsWith(rt + "\\", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Builds a verdict in one call. Known is false only in the blank-input case and the final
        /// fallback of Explain.
        /// </summary>
        static ClearVerdict V(int level, string title, string what, string effect, string how, bool known)
        {
            return new ClearVerdict { Level = level, Title = title, What = what, Effect = effect, How = how, Known = known };
        }
        /// <summary>
        /// Returns the verdict of the first rule that matches, in a fixed order: catalogue folders,
        /// protected names and locations, cache/temp/log folders, file extensions, personal
        /// folders, app-data folders, then the unknown fallback. Reordering the rules changes
        /// results for paths that match more than one.
        /// </summary>
        public static ClearVerdict Explain(string path, bool thai)
        {
            // A blank path gets the protected level with placeholder text and Known false, so a
            // caller never sees it as deletable.
            if (string.IsNullOrWhiteSpace(path)) return V(2, "-", "-", "-", "-", false);
            string p;
            // Full-path normalisation makes relative input comparable with the absolute index
            // keys. If normalisation throws, the raw text is used and matching proceeds on it.
            try { p = Path.GetFullPath(path); } catch { p = path; }
            string nm = "", ext = "";
            // nm and ext stay "" if the path cannot be parsed. Every name and extension rule then
            // fails and later rules decide.
            try { nm = Path.GetFileName(p).ToLowerInvariant(); } catch { }
            try { ext = Path.GetExtension(p).ToLowerInvariant(); } catch { }
            // All substring and segment tests below run on this lower-cased copy, so they ignore
            // case.
            string pl = p.ToLowerInvariant();

            // 1) known Deep Clean folders win first, since they know their own risk.
            foreach (var kv in Index())
            {
                // A match on any indexed key returns the catalogue entry's own level. The
                // user-temp folder keeps Level 0 even though later rules would treat parts of the
                // profile as app data.
                if (Under(p, kv.Key))
                {
                    var t = kv.Value;
                    // Level, text and the HowText guidance all come from the matched entry. Known
                    // is true because the catalogue covers it.
                    return V(t.Level, thai ? t.TitleTh : t.TitleEn,
                             thai ? t.WhatTh : t.WhatEn,
                             thai ? t.EffectTh : t.EffectEn,
                             HowText(t, thai), true);
                }
            }

            // An unavailable special folder comes back as "", and Under returns false for it, so a
            // missing Program Files (x86) disables only that test.
            string win = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

            // 2) strong per-kind rules (protected first)
            if (nm == "ntuser.dat" || nm == "usrclass.dat" || pl.EndsWith("\\ntuser.dat.log1") || pl.EndsWith("\\ntuser.dat.log2"))
                return V(2, thai ? "ไฟล์โปรไฟล์ผู้ใช้" : "User profile registry",
                    thai ? "ที่เก็บการตั้งค่าทั้งหมดของบัญชี Windows ของคุณ" : "Stores all settings for your Windows account",
                    thai ? "ลบแล้วโปรไฟล์พัง ต้องสร้างบัญชีใหม่" : "Deleting it breaks your user profile",
                    thai ? "ห้ามลบ Windows จัดการเอง" : "Do not delete", true);

            // nm is the last path component, so "minidump" matches that folder itself, not a file
            // inside it. This runs before the Windows-folder rule, so MEMORY.DMP in the Windows
            // folder gets Level 0 instead of protected.
            if (nm == "memory.dmp" || nm == "minidump")
                return V(0, thai ? "ไฟล์บันทึกตอนจอฟ้า" : "Blue screen dump",
                    thai ? "ภาพหน่วยความจำตอนเครื่องจอฟ้า ขนาดเท่าแรมได้เลย" : "Memory image captured during a blue screen",
                    thai ? "ไม่มีผลกับการใช้งาน ลบได้" : "Safe to remove",
                    thai ? "ลบได้เลย (ต้องสิทธิ์แอดมิน)" : "Delete (needs admin)", true);

            // This comes after the index check, so catalogued folders under Windows, such as Temp
            // or Logs, keep their lower level. Everything else under Windows or Program Files is
            // protected.
            if (Under(p, win) || Under(p, pf) || Under(p, pf86))
                return V(2, thai ? "ไฟล์ของ Windows หรือตัวโปรแกรม" : "Windows or application file",
                    thai ? "เป็นชิ้นส่วนของระบบหรือของโปรแกรมที่ติดตั้งไว้" : "Part of Windows itself or an installed application",
                    thai ? "ลบแล้วโปรแกรมหรือ Windows จะทำงานผิดปกติ" : "Removing it breaks Windows or that app",
                    thai ? "ห้ามลบ ถ้าไม่ใช้โปรแกรมให้ถอนการติดตั้งจาก Settings แทน" : "Uninstall from Settings instead", true);

            // Applies on any drive and in any folder: a .dll in Downloads is also reported as
            // protected.
            if (ext == ".sys" || ext == ".dll" || ext == ".drv" || ext == ".efi" || ext == ".msc")
                return V(2, thai ? "ไฟล์ระบบ Windows" : "Windows system file",
                    thai ? "ไดรเวอร์หรือชิ้นส่วนที่ Windows ต้องใช้ทำงาน" : "A driver or component Windows needs to run",
                    thai ? "ลบแล้วเครื่องอาจบูตไม่ขึ้น" : "The PC may fail to boot",
                    thai ? "ห้ามลบ" : "Do not delete", true);

            // Walks the path's segments looking for a cache folder name, for example "gpucache"
            // (ends with cache) or "cachestorage". The drive segment "c:" never matches.
            bool cacheHit = false;
            foreach (var seg in pl.Split('\\'))
            {
                if (seg.Length == 0) continue;
                // Segments containing a dot are skipped, so a file named "cache.db" does not mark
                // its whole path as a cache.
                if (seg.IndexOf('.') >= 0 && seg != "cache2") continue;
                // StartsWith and EndsWith make this broad: "cachedata", "webcache" and "caches"
                // all count, and a hit anywhere up the path applies to everything beneath it.
                if (seg == "cache" || seg == "caches" || seg == "cache2" || seg.EndsWith("cache") || seg.EndsWith("caches")
                    || seg.StartsWith("cache") || seg.Contains("cachestorage"))
                {
                    cacheHit = true; break;
                }
            }
            // Only reached for paths outside Windows and Program Files, so an app's cache inside
            // Program Files stays protected.
            if (cacheHit)
                return V(0, thai ? "แคชของโปรแกรม" : "Application cache",
                    thai ? "ข้อมูลที่โปรแกรมจำไว้ให้ทำงานเร็วขึ้น สร้างใหม่เองได้เสมอ" : "Data an app keeps to run faster; always rebuildable",
                    thai ? "โปรแกรมยังใช้ได้ปกติ แค่ช้าลงครั้งแรก" : "The app still works, just slower once",
                    thai ? "ลบได้ ควรปิดโปรแกรมนั้นก่อน" : "Safe to clear; close the app first", true);

            // Substring tests on the whole lower-cased path, so any file below a folder named temp
            // or tmp matches. These come before the extension rules, so location outranks file
            // type for such files.
            if (pl.Contains("\\temp\\") || pl.EndsWith("\\temp") || pl.Contains("\\tmp\\") || ext == ".tmp" || ext == ".temp")
                return V(0, thai ? "ไฟล์ชั่วคราว" : "Temporary file",
                    thai ? "ที่พักไฟล์ระหว่างโปรแกรมทำงาน ควรถูกลบเองแต่มักค้าง" : "Scratch data left behind by an app",
                    thai ? "ไม่มีผลกับงานของคุณ" : "No impact on your work",
                    thai ? "ลบได้เลย" : "Safe to delete", true);

            // Matches a "logs" folder anywhere in the path, or one of three log file extensions.
            if (pl.Contains("\\logs\\") || pl.EndsWith("\\logs") || ext == ".log" || ext == ".etl" || ext == ".evtx")
                return V(0, thai ? "ไฟล์บันทึกการทำงาน (Log)" : "Log file",
                    thai ? "บันทึกว่าโปรแกรมทำอะไรไปบ้าง ใช้ตอนไล่ปัญหา" : "Records of what an app did, used for troubleshooting",
                    thai ? "ไม่กระทบการใช้งาน แต่ถ้ากำลังแก้ปัญหาอยู่ควรเก็บไว้ก่อน" : "No impact unless you are debugging",
                    thai ? "ลบได้" : "Safe to delete", true);

            // Any path containing this folder name, at any depth, gets Level 1 and the npm install
            // guidance.
            if (pl.Contains("\\node_modules"))
                return V(1, thai ? "ไลบรารีของโปรเจกต์ (node_modules)" : "Project libraries (node_modules)",
                    thai ? "แพ็กเกจที่โปรเจกต์ต้องใช้ ติดตั้งกลับมาได้ด้วยคำสั่งเดียว" : "Packages a project needs; restorable with one command",
                    thai ? "โค้ดไม่หาย แต่โปรเจกต์นั้นจะรันไม่ได้จนกว่าจะ npm install ใหม่" : "Source code is safe; run npm install to restore",
                    thai ? "ลบได้ถ้าไม่ได้ทำโปรเจกต์นั้นอยู่" : "Safe if you are not working on that project", true);

            // The generic .dmp rule, reached only by dump files outside catalogued folders and not
            // named memory.dmp.
            if (ext == ".dmp")
                return V(0, thai ? "ไฟล์ Dump ตอนโปรแกรมพัง" : "Crash dump",
                    thai ? "ภาพหน่วยความจำตอนโปรแกรมเด้งปิด" : "Memory snapshot from a crashed app",
                    thai ? "ไม่มีผลกับการใช้งาน" : "No impact", thai ? "ลบได้เลย" : "Safe to delete", true);

            // Installers and app packages get Level 1. Since this comes after the Program Files
            // rule, only installers outside installed-app folders reach it.
            if (ext == ".msi" || ext == ".exe" || ext == ".apk" || ext == ".aab")
            {
                // Checks the path for a Downloads folder under either of two folder-name
                // spellings. The flag changes only the Thai effect text; English gets the same
                // sentence in both cases.
                bool downloads = pl.Contains("\\downloads\\") || pl.Contains("\\ดาวน์โหลด\\");
                return V(1, thai ? "ไฟล์ติดตั้งโปรแกรม" : "Installer file",
                    thai ? "ตัวติดตั้งที่โหลดมา ถ้าติดตั้งไปแล้วก็ไม่จำเป็นต้องเก็บ" : "A downloaded installer; not needed once installed",
                    thai ? (downloads ? "โปรแกรมที่ติดตั้งไปแล้วยังใช้ได้ปกติ แค่ต้องโหลดตัวติดตั้งใหม่ถ้าจะลงซ้ำ"
                                       : "ถ้าเป็นตัวติดตั้งของโปรแกรมที่ใช้อยู่ อาจต้องโหลดใหม่เมื่อจะติดตั้งซ้ำ")
                         : "Installed apps keep working; re-download if you need to reinstall",
                    thai ? "ลบได้ถ้าติดตั้งเสร็จแล้ว" : "Safe once installed", true);
            }

            // Disc images get Level 1, with advice to move recovery images rather than delete
            // them.
            if (ext == ".iso" || ext == ".img")
                return V(1, thai ? "ไฟล์แผ่นดิสก์ (ISO)" : "Disc image",
                    thai ? "ไฟล์แผ่นติดตั้งหรือแผ่นสำรอง ขนาดใหญ่มากเสมอ" : "An installation or backup disc image, always large",
                    thai ? "ถ้าติดตั้งไปแล้วลบได้ แต่ถ้าเป็นแผ่นกู้ระบบควรย้ายไปเก็บที่ไดรฟ์อื่น" : "Safe if already used; move recovery images elsewhere",
                    thai ? "ย้ายไปไดรฟ์อื่นหรือลบ" : "Move to another drive or delete", true);

            // Outside the catalogued WSL and Docker paths, any virtual disk found by extension is
            // still protected.
            if (ext == ".vhdx" || ext == ".vhd" || ext == ".vmdk")
                return V(2, thai ? "ดิสก์เสมือน" : "Virtual disk",
                    thai ? "ไฟล์เดียวที่เก็บระบบทั้งเครื่องเสมือนไว้ข้างใน" : "One file holding an entire virtual machine",
                    thai ? "ลบแล้วข้อมูลข้างในหายทั้งหมด" : "Everything inside is lost",
                    thai ? "ห้ามลบ ให้บีบขนาดจากในโปรแกรมที่สร้างมันแทน" : "Compact it from its own tool instead", true);

            // Archives get Level 1, because their contents are lost if they were never extracted.
            if (ext == ".zip" || ext == ".rar" || ext == ".7z" || ext == ".cab")
                return V(1, thai ? "ไฟล์บีบอัด" : "Archive",
                    thai ? "ไฟล์ ZIP/RAR ที่โหลดมาหรือสร้างไว้ ถ้าแตกไฟล์ไปแล้วมักไม่ต้องเก็บ" : "A ZIP/RAR you downloaded or created",
                    thai ? "ถ้ายังไม่ได้แตกไฟล์ ข้างในจะหายไปด้วย" : "If not yet extracted, its contents are lost too",
                    thai ? "เปิดดูก่อนลบ" : "Check before deleting", true);

            // Partial-download extensions get Level 0; the file could not be opened in that state
            // anyway.
            if (ext == ".crdownload" || ext == ".part" || ext == ".partial" || ext == ".download")
                return V(0, thai ? "ไฟล์โหลดค้าง" : "Unfinished download",
                    thai ? "ไฟล์ที่ดาวน์โหลดไม่จบ ใช้งานไม่ได้อยู่แล้ว" : "A download that never finished and cannot be opened",
                    thai ? "ไม่มีผล ต้องโหลดใหม่อยู่ดี" : "No impact — it was unusable anyway",
                    thai ? "ลบได้เลย" : "Safe to delete", true);

            // The .backup check uses EndsWith on the full path, matching the same files an
            // extension comparison would.
            if (ext == ".bak" || ext == ".old" || pl.EndsWith(".backup"))
                return V(1, thai ? "ไฟล์สำรองเวอร์ชันเก่า" : "Old backup copy",
                    thai ? "สำเนาเก่าที่โปรแกรมสร้างไว้ก่อนแก้ไข" : "A copy an app kept before overwriting the original",
                    thai ? "ไฟล์ปัจจุบันไม่หาย แต่จะย้อนกลับไปเวอร์ชันก่อนไม่ได้" : "Current file is safe; you lose the ability to roll back",
                    thai ? "เปิดดูวันที่ก่อนลบ" : "Check its date first", true);

            // Documents are Level 1 rather than protected: the verdict says to look before
            // deleting, not to block deletion.
            if (ext == ".docx" || ext == ".doc" || ext == ".xlsx" || ext == ".xls" || ext == ".pptx" || ext == ".pdf" || ext == ".txt" || ext == ".csv")
                return V(1, thai ? "เอกสารของคุณ" : "Your document",
                    thai ? "ไฟล์เอกสารที่คุณหรือโปรแกรมสร้างไว้" : "A document you or an app created",
                    thai ? "ลบแล้วหายถาวร ไม่มีใครสร้างกลับให้" : "Permanently gone if deleted",
                    thai ? "เปิดดูก่อน ถ้าไม่ใช้แล้วค่อยลบหรือย้ายไปไดรฟ์อื่น" : "Open it first, then delete or move it", true);

            // Media and design files also get Level 1. The effect text recommends moving large
            // files to another drive.
            if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif" || ext == ".heic" || ext == ".mp4" || ext == ".mov" || ext == ".mkv" || ext == ".avi" || ext == ".mp3" || ext == ".wav" || ext == ".psd" || ext == ".ai" || ext == ".prproj")
                return V(1, thai ? "ไฟล์รูป/วิดีโอ/งานออกแบบ" : "Photo, video or design file",
                    thai ? "ไฟล์สื่อ ซึ่งมักเป็นงานหรือความทรงจำของคุณเอง" : "Media that is usually your own work or memories",
                    thai ? "ลบแล้วหายถาวร ถ้าไฟล์ใหญ่แนะนำย้ายไปไดรฟ์ D: แทนการลบ" : "Permanently gone; consider moving large media to another drive",
                    thai ? "เปิดดูก่อนตัดสินใจ" : "Preview before deciding", true);

            // 3) personal folders — expected to hold real user files
            string up = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The shell may place these folders outside the profile. Checking both these paths and
            // the profile subfolders below makes a file personal wherever the folder sits.
            string desk = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string pics = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string vids = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            bool personal = false;
            // If the profile path is unavailable the name-based check is skipped, and only the
            // shell folder paths decide.
            if (!string.IsNullOrEmpty(up))
            {
                // Music, Downloads and OneDrive are covered only by this name-based check; no
                // shell folder lookup is made for them.
                string[] std = { "Desktop", "Documents", "Pictures", "Videos", "Music", "Downloads", "OneDrive" };
                foreach (var s in std) if (Under(p, System.IO.Path.Combine(up, s))) { personal = true; break; }
            }
            // Personal folders are tested after the extension rules, so a .tmp or .log file on the
            // Desktop still gets its own kind's verdict. Only files no earlier rule claimed reach
            // this Level 1 answer.
            if (personal || Under(p, desk) || Under(p, docs) || Under(p, pics) || Under(p, vids))
                return V(1, thai ? "ไฟล์ส่วนตัวของคุณ" : "Your personal file",
                    thai ? "อยู่ในโฟลเดอร์ส่วนตัว (เดสก์ท็อป/เอกสาร/รูปภาพ/วิดีโอ) ATLAS ถือว่าเป็นงานของคุณ" : "Lives in your personal folders — treated as your own work",
                    thai ? "ลบแล้วหายจริง ควรเปิดดูหรือย้ายไปไดรฟ์อื่นแทนการลบ" : "Deleting is permanent; consider moving it instead",
                    thai ? "เปิดดูก่อน แล้วค่อยตัดสินใจ" : "Open it first, then decide", true);

            // 4) app data folders — caution, user-owned settings/state
            if (Under(p, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                || Under(p, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
                return V(1, thai ? "ข้อมูลและการตั้งค่าโปรแกรม" : "App data and settings",
                    thai ? "ที่โปรแกรมเก็บการตั้งค่า การล็อกอิน และข้อมูลของคุณ" : "Where an app keeps settings, logins and your data",
                    thai ? "อาจต้องล็อกอินใหม่หรือตั้งค่าโปรแกรมใหม่" : "You may need to sign in or reconfigure the app",
                    thai ? "ลบเฉพาะส่วนที่ชื่อ Cache/Temp เท่านั้น" : "Only clear its Cache/Temp subfolders", true);

            // 5) unknown — the honest answer stays conservative
            return V(1, thai ? "ยังไม่รู้จักไฟล์นี้" : "Not recognised",
                thai ? "ATLAS ยังไม่มีข้อมูลของไฟล์นี้ในฐานความรู้" : "ATLAS has no entry for this file yet",
                thai ? "ยังไม่รู้ว่าลบแล้วกระทบอะไร จึงยังไม่แนะนำให้ลบ" : "Impact unknown, so deleting is not recommended",
                thai ? "กด ‘ถาม AI’ เพื่อให้ ATLAS AI ช่วยดูไฟล์นี้ให้" : "Use ‘Ask AI’ to have ATLAS AI look at it", false);
        }
        /// <summary>
        /// Produces the "How" line of a verdict from a catalogue entry. English example for
        /// windows-temp: "Clean from the Deep Clean page · needs admin".
        /// </summary>
        static string HowText(ClearTarget t, bool thai)
        {
            // Level 3 text embeds the command and its arguments and returns at once, so admin and
            // close-app notes are never added to it.
            if (t.Level == 3) return thai ? "ลบไฟล์ตรงๆ ไม่ได้ ต้องสั่ง Windows ด้วยคำสั่ง: " + t.Cmd + " " + t.CmdArgs
                                          : "Cannot be deleted directly — run: " + t.Cmd + " " + t.CmdArgs;
            // Level 2 entries get only the blocked message, whatever else they set.
            if (t.Level == 2) return thai ? "ห้ามลบ ATLAS ล็อกไม่ให้เลือกรายการนี้" : "Protected — ATLAS blocks selection";
            string s = thai ? "ล้างได้จากหน้า ล้างลึก" : "Clean from the Deep Clean page";
            // The close-app hint is Thai only; in English an empty string is appended. Thai for
            // chrome-cache ends with the Chrome hint in brackets.
            if (!string.IsNullOrEmpty(t.CloseAppTh)) s += thai ? (" (" + t.CloseAppTh + ")") : "";
            // Appended after the close-app hint, so when both apply the admin note comes last.
            if (t.NeedsAdmin) s += thai ? " · ต้องสิทธิ์แอดมิน" : " · needs admin";
            return s;
        }

        /// <summary>
        /// Any level other than 0, 1 or 2, including negative values, gets the Windows-command
        /// label.
        /// </summary>
        public static string VerdictLabel(int level, bool thai)
        {
            if (level == 0) return thai ? "ลบได้ปลอดภัย" : "Safe to delete";
            if (level == 1) return thai ? "ลบได้ ควรดูก่อน" : "Check first";
            if (level == 2) return thai ? "ห้ามลบ" : "Never delete";
            return thai ? "ต้องใช้คำสั่ง Windows" : "Windows command";
        }
        /// <summary>
        /// Builds a new brush on every call from the hex string VerdictColor returns, so colour and
        /// label always follow the same level mapping.
        /// </summary>
        public static SolidColorBrush VerdictBrush(int level)
        {
            // ColorConverter parses the "#rrggbb" text into a Color, then the result is unboxed
            // from object.
            var b = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(VerdictColor(level)));
            // Freezing makes the brush immutable and lets WPF share it across threads without
            // copying.
            b.Freeze();
            return b;
        }
        /// <summary>
        /// Same fallthrough as VerdictLabel: levels other than 0 to 2 get the purple command
        /// colour.
        /// </summary>
        public static string VerdictColor(int level)
        {
            if (level == 0) return "#22c55e"; // green
            if (level == 1) return "#f59e0b"; // amber
            if (level == 2) return "#ef4444"; // red
            return "#8b5cf6";                  // purple
        }
        /// <summary>
        /// Each value is one private-use character, so the icon that actually appears depends on
        /// the font used to render it. Unknown levels fall through to the command glyph.
        /// </summary>
        public static string VerdictIcon(int level)
        {
            if (level == 0) return "\uE73E"; // check
            if (level == 1) return "\uE7BA"; // warning
            if (level == 2) return "\uE72E"; // lock
            return "\uE756";                  // command prompt
        }
    }
}
