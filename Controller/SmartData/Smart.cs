/*
 * Builds a list of the machine's volumes, each linked to the physical drive it sits on, by running
 * several WMI queries and joining their results. Drives come from Win32_DiskDrive, and SMART
 * attribute and threshold records from root\WMI are attached to drives whose PNP device ID appears
 * in the record's instance name. Volumes come from Win32_LogicalDisk and are traced to a drive
 * through two association queries, volume to partition and partition to drive, keyed by text
 * pulled out of WMI object paths. Each property and each record is read in its own try block, so
 * one bad value or object is skipped and does not stop the rest.
 */
using System;
using System.Management;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Controller.SmartData
{
    /// <summary>
    /// Stateless helper: every call re-runs its WMI queries, and no results are cached between
    /// calls.
    /// </summary>
    class Smart
    {
        /// <summary>
        /// Makes one Drive per Win32_DiskDrive instance, even when every property read fails. A
        /// null Model, InterfaceType, PNPDeviceID, DeviceID or Partitions leaves that Drive
        /// property unassigned. A read that throws sets an empty string or zero instead.
        /// </summary>
        private static List<Drive> getDiskDrives()
        {
            List<Drive> resultDrives = new List<Drive>();
            ManagementObjectSearcher drives = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject drive in drives.Get())
            {
                Drive disk = new Drive();
                try
                {
                    if (drive["Model"] != null)
                    {
                        disk.Name = drive["Model"].ToString();
                    }
                }
                catch (Exception)
                {
                    disk.Name = "";
                }
                try
                {
                    if (drive["InterfaceType"] != null)
                    {
                        disk.InterfaceType = drive["InterfaceType"].ToString();
                    }
                }
                catch (Exception)
                {
                    disk.InterfaceType = "";
                }
                try
                {
                    object size = drive["Size"];
                    // Size is only copied when WMI boxes it as a ulong, so any other boxed type,
                    // or null, gives a size of 0.
                    if (size != null && size.GetType() == typeof(ulong))
                    {
                        disk.Size = (decimal)(ulong)size;
                    }
                    else
                    {
                        disk.Size = new decimal(0);
                    }
                }
                catch (Exception)
                {
                    disk.Size = new decimal(0);
                }
                try
                {
                    if (drive["PNPDeviceID"] != null)
                    {
                        disk.PNPDeviceID = drive["PNPDeviceID"].ToString();
                    }
                }
                catch (Exception)
                {
                    disk.PNPDeviceID = "";
                }
                try
                {
                    if (drive["DeviceID"] != null)
                    {
                        String deviceId = drive["DeviceID"].ToString();
                        // Strips the leading run of backslashes and dots, so a device ID such as
                        // \\.\PHYSICALDRIVE0 becomes PHYSICALDRIVE0. getDiskDrivePartitionLink
                        // trims partition-link values the same way, so the two sides compare equal
                        // in getLogicalDisks.
                        Regex regex = new Regex(@"^[\\\.]+(?<content>.+)$");
                        MatchCollection matches = regex.Matches(deviceId);

                        if (matches.Count > 0 && matches[0].Groups.Count > 0)
                        {
                            if (matches[0].Groups["content"] != null)
                            {
                                disk.DeviceID = matches[0].Groups["content"].ToString();
                            }
                            else
                            {
                                disk.DeviceID = drive["DeviceID"].ToString();
                            }
                        }
                        else
                        {
                            disk.DeviceID = drive["DeviceID"].ToString();
                        }
                    }
                }
                catch (Exception)
                {
                    disk.DeviceID = "";
                }
                try
                {
                    if (drive["Partitions"] != null)
                    {
                        disk.PartitionsNumber = Convert.ToInt32(drive["Partitions"]);
                    }
                }
                catch (Exception)
                {
                    disk.PartitionsNumber = 0;
                }
                try
                {
                    // Only codes defined in the Capability enum are kept, and unknown codes are
                    // silently dropped. A null property leaves Capabilities unassigned, while a
                    // failed cast to ushort[] sets it to null.
                    object capabilities = drive["Capabilities"];
                    List<Capability> capabilityList = new List<Capability>();
                    if (capabilities != null)
                    {
                        ushort[] capabilitiesArray = (ushort[])capabilities;
                        foreach(ushort capabilityUshort in capabilitiesArray)
                        {
                            int capabilityInt = capabilityUshort;
                            if(Enum.IsDefined(typeof(Capability), capabilityInt))
                            {
                                object enumConverted = Enum.ToObject(typeof(Capability), capabilityInt);
                                if(enumConverted != null)
                                {
                                    capabilityList.Add((Capability)enumConverted);
                                }
                            }
                        }
                        disk.Capabilities = capabilityList;
                    }      
                }
                catch (Exception)
                {
                    disk.Capabilities = null;
                }
                resultDrives.Add(disk);
            }
            return resultDrives;
        }

        /// <summary>
        /// Returns every drive from getDiskDrives, not only those with SMART data. Drives with no
        /// matching SMART record keep whatever SmartAttributes they already had.
        /// </summary>
        private static List<Drive> getSmartDrives()
        {
            List<Drive> allDrives = getDiskDrives();
            if (allDrives.Count > 0)
            {
                ManagementObjectSearcher smartData = new ManagementObjectSearcher(@"root\WMI", @"SELECT * FROM MSStorageDriver_ATAPISmartData");
                ManagementObjectSearcher thresholds = new ManagementObjectSearcher(@"root\WMI", @"SELECT * FROM MSStorageDriver_FailurePredictThresholds");
                
                ManagementObjectCollection smartDataCollection = smartData.Get();
                ManagementObjectCollection thresholdsCollection = thresholds.Get();
                
                ManagementObjectCollection.ManagementObjectEnumerator smartDataEnumerator = smartDataCollection.GetEnumerator();
                ManagementObjectCollection.ManagementObjectEnumerator thresholdsEnumerator = thresholdsCollection.GetEnumerator();
                
                // Pairs the SMART data and threshold collections by position: the nth data object
                // goes with the nth threshold object. The loop stops as soon as either collection
                // runs out.
                while (smartDataEnumerator.MoveNext() && thresholdsEnumerator.MoveNext())
                {
                    try
                    {
                        ManagementObject smartDataObject = (ManagementObject)smartDataEnumerator.Current;
                        ManagementObject thresholdsObject = (ManagementObject)thresholdsEnumerator.Current;
                        byte[] arrVendorSpecific = (byte[])smartDataObject.GetPropertyValue("VendorSpecific");
                        byte[] thresholdsVendorSpecific = (byte[])thresholdsObject.GetPropertyValue("VendorSpecific");

                        // One attribute list is built per SMART record, and the same list instance
                        // is assigned to every drive that matches it.
                        List<SmartAttribute> smartAttributes = getSmartData(arrVendorSpecific, thresholdsVendorSpecific);
                        string instanceName = (string)smartDataObject["InstanceName"];
                        foreach(Drive drive in allDrives)
                        {
                            string driveName = drive.PNPDeviceID;
                            // The match is a case-insensitive substring test of the drive's
                            // PNPDeviceID inside the WMI InstanceName. A drive whose PNPDeviceID
                            // is null throws here, and the catch drops this whole SMART record.
                            instanceName = instanceName.ToLower();
                            driveName = driveName.ToLower();
                            if(instanceName.Contains(driveName))
                            {
                                drive.SmartAttributes = smartAttributes;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return allDrives;
        }

        /// <summary>
        /// Only volumes that can be traced volume -&gt; partition -&gt; physical drive are
        /// returned, each with its Drive attached; the ssdOnly argument is not read.
        /// </summary>
        public static List<LogicalDisk> getLogicalDisks(bool ssdOnly)
        {
            // Each WMI-backed list is fetched fresh, and any empty list or link map makes the
            // result empty.
            List<LogicalDisk> allLogicalDisks = getLogicalDisks();
            List<Drive> allSmartDrives = getSmartDrives();
            List<LogicalDisk> result = new List<LogicalDisk>();
            if(allSmartDrives != null && allSmartDrives.Count > 0 && allLogicalDisks.Count > 0)
            {
                Dictionary<string, string> driveDiskPartitionLink = getDiskDrivePartitionLink();
                Dictionary<string, string> logicalDiskPartitionLink = getLogicalDiskPartitionLink();

                if(driveDiskPartitionLink != null && driveDiskPartitionLink.Count > 0 && logicalDiskPartitionLink != null && logicalDiskPartitionLink.Count > 0)
                {
                    foreach (LogicalDisk disk in allLogicalDisks)
                    {
                        // Follows volume DeviceID to partition name, then partition name to the
                        // trimmed drive DeviceID. Any missing link drops the volume from the
                        // result.
                        if(logicalDiskPartitionLink.ContainsKey(disk.DeviceID))
                        {
                            string partition = logicalDiskPartitionLink[disk.DeviceID];
                            if(driveDiskPartitionLink.ContainsKey(partition))
                            {
                                //find smart drive
                                string driveID = driveDiskPartitionLink[partition];
                                // Looks the drive up by the DeviceID trimmed in getDiskDrives. If
                                // several drives share that ID, the first one wins.
                                Drive smartDrive = allSmartDrives.Find(p => p.DeviceID == driveID);
                                if(smartDrive != null)
                                {
                                    // The same Drive object is shared by every volume on that
                                    // physical drive.
                                    disk.Drive = smartDrive;
                                    result.Add(disk);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each volume DeviceID to its partition name, using the last quoted value in each WMI
        /// object path. For a path ending in DeviceID="Disk #0, Partition #0", the captured text is
        /// Disk #0, Partition #0.
        /// </summary>
        private static Dictionary<string, string> getLogicalDiskPartitionLink()
        {
            ManagementObjectSearcher logicalDriveToPartition = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition");
            Dictionary<string, string> linksLogicalDiskPartition = new Dictionary<string, string>();
            foreach (ManagementObject drive in logicalDriveToPartition.Get())
            {
                try
                {
                    string antecedent = drive["Antecedent"].ToString();
                    string dependent = drive["Dependent"].ToString();
                    // Because the leading .+ is greedy, content is the text between the last two
                    // quotes, and the final quote must end the string.
                    Regex regex = new Regex(@"^.+""(?<content>.+)""$");
                    MatchCollection matches = regex.Matches(antecedent);

                    string partition = null;
                    string disk = null;
                    if (matches.Count > 0 && matches[0].Groups.Count > 0)
                    {
                        partition = matches[0].Groups["content"].ToString();
                    }

                    matches = regex.Matches(dependent);
                    if (matches.Count > 0 && matches[0].Groups.Count > 0)
                    {
                        disk = matches[0].Groups["content"].ToString();
                    }

                    if(!String.IsNullOrEmpty(disk) && !String.IsNullOrEmpty(partition))
                    {
                        // Dictionary.Add throws on a repeated volume ID. The catch then drops that
                        // later pair, so the first mapping is kept.
                        linksLogicalDiskPartition.Add(disk, partition);
                    }
                }
                catch (Exception)
                {
                }
            }
            return linksLogicalDiskPartition;
        }

        /// <summary>
        /// Maps each partition name to the drive DeviceID that holds it. The map is keyed by
        /// partition because one drive can have many partitions while each partition belongs to one
        /// drive.
        /// </summary>
        private static Dictionary<string, string> getDiskDrivePartitionLink()
        {
            ManagementObjectSearcher driveToPartition = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDriveToDiskPartition");
            Dictionary<string, string> linksDiskDrivePartition = new Dictionary<string, string>();
            foreach (ManagementObject drive in driveToPartition.Get())
            {
                try
                {
                    string antecedent = drive["Antecedent"].ToString();
                    string dependent = drive["Dependent"].ToString();
                    Regex regex = new Regex(@"^.+""(?<content>.+)""$");
                    MatchCollection matches = regex.Matches(antecedent);

                    string diskDriveName = null;
                    string partitionName = null;
                    if (matches.Count > 0 && matches[0].Groups.Count > 0)
                    {
                        diskDriveName = matches[0].Groups["content"].ToString();
                    }

                    matches = regex.Matches(dependent);
                    if (matches.Count > 0 && matches[0].Groups.Count > 0)
                    {
                        partitionName = matches[0].Groups["content"].ToString();
                    }

                    if(!String.IsNullOrEmpty(diskDriveName) && !String.IsNullOrEmpty(partitionName))
                    {
                        // Drive paths in WMI carry the device ID with escaped backslashes, so this
                        // second pattern strips every leading backslash and dot to match the
                        // trimmed Drive.DeviceID.
                        Regex secRegex = new Regex(@"^[\\\.]+(?<content>.+)$");
                        matches = secRegex.Matches(diskDriveName);
                        if (matches.Count > 0 && matches[0].Groups.Count > 0)
                        {
                            diskDriveName = matches[0].Groups["content"].ToString();
                        }
                    }

                    if (!String.IsNullOrEmpty(diskDriveName) && !String.IsNullOrEmpty(partitionName))
                    {
                        // A repeated partition name makes Add throw, and the catch keeps the first
                        // drive seen for it.
                        linksDiskDrivePartition.Add(partitionName, diskDriveName);
                    }

                }
                catch (Exception)
                {
                }
            }
            return linksDiskDrivePartition;
        }

        /// <summary>
        /// Reads Win32_LogicalDisk into LogicalDisk objects. A volume is only included when its
        /// DeviceID can be read, because that ID is the join key in getLogicalDisks.
        /// </summary>
        private static List<LogicalDisk> getLogicalDisks()
        {
            List<LogicalDisk> resultDisks = new List<LogicalDisk>();
            ManagementObjectSearcher disks = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
            foreach (ManagementObject disk in disks.Get())
            {
                LogicalDisk logicalDisk = new LogicalDisk();
                try
                {
                    if (disk["DeviceID"] != null)
                    {
                        logicalDisk.DeviceID = disk["DeviceID"].ToString();
                    }
                    else
                    {
                        continue;
                    }
                }
                catch(Exception)
                {
                    continue;
                }
            
                try
                {
                    if (disk["name"] != null)
                    {
                        logicalDisk.Name = disk["name"].ToString();
                    }
                }
                catch (Exception)
                {
                    logicalDisk.Name = "";
                }
                            
                try
                {
                    if (disk["VolumeName"] != null)
                    {
                        logicalDisk.Label = disk["VolumeName"].ToString();
                    }
                }
                catch (Exception)
                {
                    logicalDisk.Label = "";
                }
                            
                try
                {
                    if (disk["fileSystem"] != null)
                    {
                        logicalDisk.FileSystem = disk["fileSystem"].ToString();
                    }
                }
                catch (Exception)
                {
                    logicalDisk.FileSystem = "";
                }
                            
                try
                {
                    object size = disk["Size"];
                    // Size and FreeSpace are only copied when boxed as ulong, so volumes reporting
                    // null leave them unassigned. If either read throws, both are reset to 0.
                    if (size != null && size.GetType() == typeof(ulong))
                    {
                        logicalDisk.Size = (decimal)(ulong)size;
                    }
                    object freeSpace = disk["FreeSpace"];
                    if (freeSpace != null && freeSpace.GetType() == typeof(ulong))
                    {
                        logicalDisk.FreeSpace = (decimal)(ulong)freeSpace;
                    }
                }
                catch (Exception)
                {
                    logicalDisk.Size = new decimal(0);
                    logicalDisk.FreeSpace = new decimal(0);
                }

                try
                {
                    if (disk["MediaType"] != null)
                    {
                        // A missing or unreadable MediaType is stored as 0.
                        logicalDisk.MediaType = Convert.ToInt32(disk["MediaType"]);
                    }
                    else
                    {
                        logicalDisk.MediaType = 0;
                    }
                }
                catch (Exception)
                {
                    logicalDisk.MediaType = 0;
                }
                resultDisks.Add(logicalDisk);
            }
            return resultDisks;
        }

        /// <summary>
        /// Walks the SMART data and threshold buffers in step, in fixed 12-byte records starting at
        /// byte 2. The first two bytes are never parsed as attributes. Empty slots and records too
        /// close to the end give no attribute, but the walk still moves past them.
        /// </summary>
        private static List<SmartAttribute> getSmartData(byte[] arrVendorSpecific, byte[] thresholdsVendorSpecific)
        {
            List<SmartAttribute> smartAttributes = new List<SmartAttribute>();
            int j = 2;
            // FromBytes always advances j, even when it returns null, so the loop ends. For a
            // 512-byte buffer, j runs 2, 14, …, 506, 518. The slot at 506 fails the offset+6
            // bound, so at most 42 records are parsed, from offsets 2 to 494.
            while ((j < arrVendorSpecific.Length) && (j < thresholdsVendorSpecific.Length))
            {
                SmartAttribute att = FromBytes(arrVendorSpecific, thresholdsVendorSpecific, ref j, 12);
                if (att != null)
                {
                    smartAttributes.Add(att);
                }
            }
            return smartAttributes;
        }

        /// <summary>
        /// Decodes one SMART record at offset. Relative to offset, id is byte 0, status byte 1,
        /// value byte 3, worst byte 4 and the raw bytes 5 and 6. The threshold buffer gives the id
        /// at byte 0 and the threshold at byte 1. Returns null for a slot with id 0 or one that
        /// would run past either buffer.
        /// </summary>
        private static SmartAttribute FromBytes(byte[] arrVendorSpecific, byte[] thresholdsVendorSpecific, ref int offset, int count)
        {
            try
            {
                SmartAttribute result = new SmartAttribute();
                if (offset + 6 >= arrVendorSpecific.Length) return null;
                if (offset + 5 >= thresholdsVendorSpecific.Length) return null;
                byte id = arrVendorSpecific[offset];
                if (id == 0)
                {
                    return null;
                }

                result.Id = id;
                // Lowercase hex with no padding, so id 194 gives "c2" and id 5 gives "5".
                result.HexId = Convert.ToString(id, 16);
                result.Status = arrVendorSpecific[offset + 1];
                result.Value=  arrVendorSpecific[offset + 3];
                result.Worst = arrVendorSpecific[offset + 4];

                result.RawValue1 = arrVendorSpecific[offset + 5];
                result.RawValue2 = arrVendorSpecific[offset + 6];

                // Starts with the name of the Undefined member so ids missing from
                // SmartAttributeType still get a name.
                result.Name = Convert.ToString(SmartAttributeType.Undefined);
                if (Enum.IsDefined(typeof(SmartAttributeType), id))
                {
                    object enumObject = Enum.ToObject(typeof(SmartAttributeType), id);
                    if (enumObject != null)
                    {
                        result.Name = Convert.ToString((SmartAttributeType)enumObject);
                    }
                }

                // The threshold is only taken when both buffers hold the same id at this offset.
                // Otherwise Threshold keeps its default and a message is written to the console.
                if (id == thresholdsVendorSpecific[offset])
                {
                    result.Threshold = thresholdsVendorSpecific[offset + 1];
                }
                else
                {
                    Console.WriteLine("Wrong id");
                }

                
                return result;
            }
            finally
            {
                // Runs on every exit path, including the early null returns, so the caller's
                // offset always moves forward by count (12 from getSmartData).
                offset = offset + count;
            }
        }
    }
}
