/*
 * Checks the rules of RegKey, RegistryItem, BackupEngine and OptimizerItemContainer against values
 * that the tests write under a scratch key in HKEY_CURRENT_USER, after Start.SampleMachine
 * prepares the machine for each test. States turns each RegKey into three letters: A for
 * isAvailable, E for isActivated and O for isOptimized, with a dash where the flag is false. One
 * expected string can therefore cover many keys. All work runs inside Start.Run lambdas that
 * return a string, with parts joined by | so they compare in one assertion.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller;
using Controller.Interfaces;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ControllerRuleTests
    {
        /// <summary>
        /// This is the scratch key that Set writes into; every RegKey below points at it or at a
        /// subkey of it.
        /// </summary>
        private const string Path = @"Software\RegKeyRules";

        public ControllerRuleTests()
        {
            Start.SampleMachine();
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it, so Set works whether or not an earlier step
        /// made the path.
        /// </summary>
        private static void Set(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Path))
                key.SetValue(name, value);
        }

        private static string States(params RegKey[] keys)
        {
            return string.Join(" ", keys.Select(k => (k.isAvailable ? "A" : "-") + (k.isActivated ? "E" : "-") + (k.isOptimized ? "O" : "-")));
        }

        [Fact]
        public void RegKeyRulesForActiveAndOptimized()
        {
            // The expected groups are: three DWord keys, three keys on a missing path, one string
            // key with the wrong case, and one string key before and after optimize.
            Assert.Equal("AE- A-O AEO | -E- A-- --O | A-- | AE- A-O", Start.Run(() =>
            {
                // DWord, active value 0: with except any other value is active.
                Set("Dword", 3);
                // The stored value is 3. The first key's sixth argument is 3, so it reads AE-. The
                // second key's fifth argument is 3, so it reads A-O. The third key adds a flag and
                // a fourth bool and reads AEO.
                string dword = States(new RegKey(Registry.CurrentUser, Path, "Dword", RegistryValueKind.DWord, 1, 3, false, false, false),
                    new RegKey(Registry.CurrentUser, Path, "Dword", RegistryValueKind.DWord, 3, 0, false, false, false),
                    new RegKey(Registry.CurrentUser, Path, "Dword", RegistryValueKind.DWord, 3, 0, true, false, false, false));
                // A missing path counts as active or optimized only where the flags say so; with
                // create set it is available.
                string missing = States(new RegKey(Registry.CurrentUser, Path + @"\Missing", "V", RegistryValueKind.DWord, 1, 0, false, false, true),
                    new RegKey(Registry.CurrentUser, Path + @"\Missing", "V", RegistryValueKind.DWord, 1, 0, true, false, false),
                    new RegKey(Registry.CurrentUser, Path + @"\Missing", "V", RegistryValueKind.DWord, 1, 0, false, true, false));
                // Strings compare with case; a missing value is neither active nor optimized.
                Set("Text", "y");
                // The stored y matches neither "N" nor "Y" because the comparison keeps case, so
                // the key reads A--.
                string text = States(new RegKey(Registry.CurrentUser, Path, "Text", RegistryValueKind.String, "N", "Y", false, false, false));
                // This key has its first flag set on a path that does not exist. Optimize must
                // create the path and write N, which the final check expects to read as A-O.
                RegKey created = new RegKey(Registry.CurrentUser, Path + @"\Created", "V", RegistryValueKind.String, "N", "Y", true, false, false);
                created.optimize();
                // Upper-case Y now matches the sixth argument, so text2 reads AE- before optimize
                // and A-O after it.
                Set("Text", "Y");
                RegKey text2 = new RegKey(Registry.CurrentUser, Path, "Text", RegistryValueKind.String, "N", "Y", false, false, false);
                string before = States(text2);
                text2.optimize();
                // A failed check on created only appends text to the result, so the assertion
                // names which key failed.
                return dword + " | " + missing + " | " + text + " | " + before + " " + States(text2) + (States(created) == "A-O" ? "" : " created failed");
            }));
        }

        [Fact]
        public void RegistryItemBackupRestoresValuesAndNeedsEveryKey()
        {
            // The expected parts are: the Available results, the values after optimize, the state
            // after restore, the result of a later restore, and the trim backup as seen by a
            // second engine.
            Assert.Equal("False True False False False|True 1 N|True 0 Y|False|True Trim", Start.Run(() =>
            {
                Set("A", 0);
                Set("B", "Y");
                BackupEngine engine = new BackupEngine();
                // Each engine is initialized before it is handed to any item.
                engine.initial();
                RegKey a = new RegKey(Registry.CurrentUser, Path, "A", RegistryValueKind.DWord, 1, 0, false, false, false);
                RegKey b = new RegKey(Registry.CurrentUser, Path, "B", RegistryValueKind.String, "N", "Y", false, false, false);
                RegKey missing = new RegKey(Registry.CurrentUser, Path + @"\Missing", "C", RegistryValueKind.DWord, 1, 0, false, false, false);
                // The cast selects the constructor that takes a single RegKey, so this item holds
                // a null key rather than an empty list.
                RegistryItem noKey = new RegistryItem("x", "x", (RegKey)null, engine);
                // Available holds only when every key is available. Key a with the missing key
                // gives False, a with b gives True, and the missing key alone gives False. The
                // null-key item gives False for both Available and isEnabled.
                string available = new RegistryItem("x", "x", new List<RegKey> { a, missing }, engine).Available + " " + new RegistryItem("x", "x", new List<RegKey> { a, b }, engine).Available
                    + " " + new RegistryItem("x", "x", missing, engine).Available + " " + noKey.Available + " " + noKey.isEnabled;
                RegistryItem item = new RegistryItem("Both", "Both", new List<RegKey> { a, b }, engine);
                // Optimizing writes each key's fifth argument, so A becomes 1 and B becomes N.
                item.optimize(false);
                string optimized = item.isOptimized + " " + Registry.CurrentUser.OpenSubKey(Path).GetValue("A") + " " + Registry.CurrentUser.OpenSubKey(Path).GetValue("B");
                // Restore puts A back to 0 and B back to Y from the engine's backup.
                item.restore(false);
                string restored = item.restore(false) + " " + Registry.CurrentUser.OpenSubKey(Path).GetValue("A") + " " + Registry.CurrentUser.OpenSubKey(Path).GetValue("B");
                // A trim backup is kept in the file beside the others.
                string trim = engine.backup(new Controller.BackupItems.FsutilBackupItem("Trim", 1)) + " ";
                // A second engine reading the same backup file must find the trim backup by its
                // name.
                BackupEngine next = new BackupEngine();
                next.initial();
                // The first word of restored is replaced by isEnabled && !backupExists. This gives
                // True because the item stays enabled once its backup is used up, and the restore
                // after it returns False.
                return available + "|" + optimized + "|" + (item.isEnabled && !item.backupExists) + restored.Substring(restored.IndexOf(' ')) + "|" + item.restore(false) + "|" + trim + next.getBackupItem("Trim").Name;
            }));
        }

        /// <summary>
        /// The handler is attached before optimize(true), so the event is caught. The result stays
        /// empty if no event is raised.
        /// </summary>
        private static string Reported(OptimizerItem item)
        {
            string reported = "";
            item.itemChanged += (success, error) => reported = success.ToString();
            item.optimize(true);
            return reported;
        }

        [Fact]
        public void AFailedBackupStopsTheChange()
        {
            // The expected parts are: the three items' messages in their order in Items, then the
            // sample values Y and 2 left unchanged, then False from optimizing the whole control.
            Assert.Equal("Backup failed! Changing failed! Backup failed!|Y services 2|False", Start.Run(() =>
            {
                SSDControl control = new SSDControl();
                control.initial();
                // The backup file cannot be written where a folder stands.
                Directory.CreateDirectory(Configuration.Config.PathToBackupFile);
                string errors = "";
                foreach (OptimizerItem item in control.Items.Where(i => i.DisplayName == "Boot defragmentation" || i.DisplayName == "Defragmentation" || i.DisplayName == "Prefetch and Superfetch"))
                {
                    item.itemChanged += (success, error) => errors += (success ? "changed" : error) + " ";
                    item.optimize(true);
                }
                // Boot defragmentation's Enable stays Y and defragsvc's Start stays 2, showing
                // that no value changed when the backup could not be written.
                return errors.Trim() + "|" + Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction").GetValue("Enable")
                    + " services " + Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\defragsvc").GetValue("Start") + "|" + Reported(control);
            }));
        }

        [Fact]
        public void GroupCountsOnlyAvailableChildrenAndRestoresPastAFailure()
        {
            // Before optimize, the group is available and enabled but not optimized. After
            // optimize, isOptimized is True even though one child is unavailable. Restore returns
            // and reports False, yet gone's backup is used up and A is back to 0.
            Assert.Equal("True True False|True|False False True 0", Start.Run(() =>
            {
                Set("A", 0);
                BackupEngine engine = new BackupEngine();
                engine.initial();
                RegistryItem unavailable = new RegistryItem("u", "u", new List<RegKey> { new RegKey(Registry.CurrentUser, Path + @"\Missing", "C", RegistryValueKind.DWord, 1, 0, false, false, false) }, engine);
                RegistryItem a = new RegistryItem("a", "a", new RegKey(Registry.CurrentUser, Path, "A", RegistryValueKind.DWord, 1, 0, false, false, false), engine);
                // Its key can be optimized but its path is gone before the restore.
                RegistryItem gone = new RegistryItem("g", "g", new RegKey(Registry.CurrentUser, Path + @"\Gone", "G", RegistryValueKind.DWord, 1, 0, true, false, false), engine);
                OptimizerItemContainer group = new OptimizerItemContainer("group", "group", new List<OptimizerItem> { unavailable, gone, a });
                string before = group.Available + " " + group.isEnabled + " " + group.isOptimized;
                group.optimize(false);
                string optimized = group.isOptimized.ToString();
                // Deleting the path after optimize makes gone's restore fail. Gone comes before a
                // in the list, so the test shows that a is still restored.
                Registry.CurrentUser.DeleteSubKeyTree(Path + @"\Gone");
                string reported = "";
                group.itemChanged += (success, error) => reported = success.ToString();
                return before + "|" + optimized + "|" + group.restore(true) + " " + reported + " " + gone.backupExists + " " + Registry.CurrentUser.OpenSubKey(Path).GetValue("A");
            }));
        }

        [Fact]
        public void StartEnablesADisabledWmiServiceAndSurvivesADamagedBackupFile()
        {
            // The expected parts are: Winmgmt's Start changed from 4 to 2 and the service running,
            // none of the 9 items having a backup, a null result from optimizing Boot
            // defragmentation, and the file's text unchanged.
            Assert.Equal("2 Running 9 True not a zip", Start.Run(() =>
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Winmgmt", true))
                    key.SetValue("Start", 4);
                File.WriteAllText(Configuration.Config.PathToBackupFile, "not a zip");
                SSDControl control = new SSDControl();
                control.initial();
                return Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Winmgmt").GetValue("Start") + " "
                    + System.ServiceProcess.ServiceController.GetServices().Single(s => s.ServiceName == "Winmgmt").Status + " " + control.Items.Count(i => !i.backupExists)
                    // The file it could not read is kept: no change is made without a backup.
                    + " " + (control.Items.Single(i => i.DisplayName == "Boot defragmentation").optimize(false) == null) + " " + File.ReadAllText(Configuration.Config.PathToBackupFile);
            }));
        }
    }
}
