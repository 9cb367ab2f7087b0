/*
 * Runs SSDControl against the machine that Start.SampleMachine prepares. The tests read drives and
 * SMART data, item states, and registry and service values before and after optimize and restore.
 * Initialized builds a control and calls initial, and every test uses it that way. State joins the
 * registry values and service start types of all items into one line in a fixed order, and
 * SampleState is that line for the prepared machine, so a test can see whether restore put
 * everything back. Tests that span two Start.Run calls rely on the backup file kept between them.
 */
using System;
using System.IO;
using System.Linq;
using Controller;
using Controller.Interfaces;
using Controller.SmartData;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class ControllerTests
    {
        public ControllerTests()
        {
            Start.SampleMachine();
        }

        private static SSDControl Initialized()
        {
            SSDControl control = new SSDControl();
            control.initial();
            return control;
        }

        private static object Value(string path, string name)
        {
            // Returns null instead of throwing when the key does not exist.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>The machine's state of every item: registry values, service start types and trim.</summary>
        private static string State()
        {
            return string.Join(" ",
                Value(@"SYSTEM\CurrentControlSet\Control\FileSystem", "NtfsDisableLastAccessUpdate"),
                Value(@"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnableSuperFetch"),
                Value(@"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnablePrefetcher"),
                Value(@"SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction", "Enable"),
                Value(@"SOFTWARE\Microsoft\WBEM\CIMOM", "EnableEvents"),
                Value(@"SOFTWARE\Microsoft\WBEM\CIMOM", "Logging"),
                Value(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\SystemRestore", "DisableSR"),
                Value(@"SYSTEM\CurrentControlSet\Control\FileSystem", "NtfsDisable8dot3NameCreation"),
                Value(@"SYSTEM\CurrentControlSet\Control\FileSystem", "DisableDeleteNotify"),
                "services", Value(@"SYSTEM\CurrentControlSet\Services\WSearch", "Start"),
                Value(@"SYSTEM\CurrentControlSet\Services\defragsvc", "Start"),
                Value(@"SYSTEM\CurrentControlSet\Services\SysMain", "Start"));
        }

        /// <summary>
        /// The values follow State's order: nine registry values, then the Start types of WSearch,
        /// defragsvc and SysMain.
        /// </summary>
        private const string SampleState = "0 3 3 Y 1 1 0 0 1 services 2 2 2";

        [Fact]
        public void DriveOverviewListsTheVolumesWithTheirDrives()
        {
            // Each logical disk prints its label and letter, file system, size and free space,
            // then its drive's model, interface, size, partition count and type. The drive report
            // lists one model per line.
            Assert.Equal("System (C:) NTFS 249951842304 118234611712 Samsung SSD 850 EVO 250GB IDE 250056737280 1 SSD|Data (D:) NTFS 1000202240000 612345678848 ST1000DM003-1CH162 IDE 1000202273280 1 HDD|True|Samsung SSD 850 EVO 250GB" + Environment.NewLine + "ST1000DM003-1CH162" + Environment.NewLine,
                Start.Run(() =>
                {
                    SSDControl control = Initialized();
                    return string.Join("|", control.LogicalDisks.Select(d => string.Join(" ", d, d.FileSystem, d.Size, d.FreeSpace, d.Drive.Name, d.Drive.InterfaceType, d.Drive.Size, d.Drive.PartitionsNumber, d.Drive.isSSD ? "SSD" : "HDD")))
                        + "|" + control.existsSSD + "|" + control.getDriveReport();
                }));

            // A model name without "SSD" still counts as an SSD by its wear levelling attribute
            // (177); without that attribute, the machine has no SSD.
            string sample = File.ReadAllText(Environment.GetEnvironmentVariable("WMI_DATA")).Replace("Samsung SSD 850", "Samsung 850");
            // Each pair holds the machine data and the expected disk count and existsSSD value.
            // The second data set replaces the id byte B1, which the parsed list shows as 177, so
            // that attribute no longer exists.
            foreach (string[] machine in new[] { new[] { sample, "2 True" }, new[] { sample.Replace(" B1 13 00 62 62 ", " 0A 13 00 62 62 "), "2 False" } })
            {
                string wmi = Path.Combine(Start.Root, "machine.xml");
                File.WriteAllText(wmi, machine[0]);
                // Here Start.SampleMachine is given the written file, while the constructor called
                // it with no argument.
                Start.SampleMachine(wmi);
                Assert.Equal(machine[1], Start.Run(() =>
                {
                    SSDControl control = Initialized();
                    return control.LogicalDisks.Count + " " + control.existsSSD;
                }));
            }
        }

        [Fact]
        public void SmartAttributesAreParsedFromTheDrivesBytes()
        {
            // Each attribute prints as decimal id, hex id, name, value, worst, threshold and raw
            // value.
            string attributes = Start.Run(() => string.Join("|", Initialized().LogicalDisks[0].Drive.SmartAttributes.Select(a => string.Join(" ", a.Id, a.HexId, a.Name, a.Value, a.Worst, a.Threshold, a.RawValue))));
            // Only the first four attributes, the last one and the total count of 14 are checked.
            Assert.StartsWith("5 5 ReallocatedSectorsCount 100 100 10 0 0|9 9 PowerOnHours 99 99 0 210 4|12 c PowerCycleCount 99 99 0 55 2|177 b1 WearRangeDelta 98 98 5 12 0|", attributes);
            Assert.EndsWith("|241 f1 TotalLBAsWritten 99 99 0 210 75", attributes);
            Assert.Equal(14, attributes.Split('|').Length);
        }

        [Fact]
        public void ItemsReportTheMachinesState()
        {
            // The nine items are listed in this order. On the sample machine only Trim reads
            // Deactive, and no item counts as optimized.
            Assert.Equal("Indexing service:False:Status: Active|Defragmentation:False:Status: Active|Last access time stamp:False:Status: Active|Prefetch and Superfetch:False:Status: Active|Boot defragmentation:False:Status: Active|Event logging:False:Status: Active|System restore:False:Status: Active|8.3 short file names:False:Status: Active|Trim:False:Status: Deactive|9 0",
                Start.Run(() =>
                {
                    SSDControl control = Initialized();
                    return string.Join("|", control.Items.Select(i => i.DisplayName + ":" + i.isOptimized + ":" + i.getStatusString)) + "|" + control.NumItems + " " + control.NumOptimized;
                }));
        }

        [Fact]
        public void OneItemIsOptimizedAndRestoredAtTheNextStart()
        {
            // Boot defragmentation changes Enable from Y to N, Defragmentation changes defragsvc's
            // Start from 2 to 3, and trim changes DisableDeleteNotify from 1 to 0.
            Assert.Equal("events True,True,True|0 3 3 N 1 1 0 0 0 services 2 3 2|True",
                Start.Run(() =>
                {
                    SSDControl control = Initialized();
                    string events = "events";
                    // Each item is optimized on its own. Its event must report success, and the
                    // item must then read as optimized.
                    foreach (string name in new[] { "Boot defragmentation", "Defragmentation", "Trim" })
                    {
                        OptimizerItem item = control.Items.Single(i => i.DisplayName == name);
                        bool changed = false;
                        item.itemChanged += (success, error) => changed = success;
                        item.optimize(true);
                        events += (events == "events" ? " " : ",") + (changed && item.isOptimized);
                    }
                    // The backup file must exist by the end of the first start.
                    return events + "|" + State() + "|" + File.Exists(Configuration.Config.PathToBackupFile);
                }));

            // The next start finds the backups in the file; trim keeps its backup for this start only.
            Assert.Equal("True True False|0 3 3 Y 1 1 0 0 0 services 2 2 2|Running", Start.Run(() =>
            {
                SSDControl control = Initialized();
                OptimizerItem bootDefrag = control.Items.Single(i => i.DisplayName == "Boot defragmentation");
                OptimizerItem defrag = control.Items.Single(i => i.DisplayName == "Defragmentation");
                string found = bootDefrag.backupExists + " " + defrag.backupExists + " " + control.Items.Single(i => i.DisplayName == "Trim").backupExists;
                bootDefrag.restore(true);
                defrag.restore(true);
                return found + "|" + State() + "|" + System.ServiceProcess.ServiceController.GetServices().Single(s => s.ServiceName == "defragsvc").Status;
            }));
        }

        [Fact]
        public void OptimizeAllLeavesManualItemsAloneAndRestoreAllPutsEverythingBack()
        {
            // Optimize leaves DisableSR and WSearch's Start unchanged, so 7 of 9 items are
            // optimized. The control still counts as optimized and raises one itemChanged event.
            // After restore, no backup is left, nothing is optimized and State equals SampleState.
            Assert.Equal("7 of 9 True 1|1 0 0 N 0 0 0 1 0 services 2 3 3|False 0 " + SampleState, Start.Run(() =>
            {
                SSDControl control = Initialized();
                int events = 0;
                control.itemChanged += (success, error) => events++;
                control.optimize(true);
                string optimized = control.NumOptimized + " of " + control.NumItems + " " + control.isOptimized + " " + events + "|" + State();
                control.restore(true);
                return optimized + "|" + control.backupExists + " " + control.NumOptimized + " " + State();
            }));

            // An item whose key is gone fails to restore, and the event says so.
            Assert.Equal("False False", Start.Run(() =>
            {
                SSDControl control = Initialized();
                control.optimize(false);
                // Deleting Boot defragmentation's key after optimize makes its restore fail, and
                // both the control's restore and its event report False.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Dfrg\BootOptimizeFunction");
                string reported = "";
                control.itemChanged += (success, error) => reported = success.ToString();
                return control.restore(true) + " " + reported;
            }));
        }
    }
}
