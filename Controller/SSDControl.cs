/*
 * Builds a composite tuning item for SSD systems and applies, restores and reports its child
 * settings as a group. initial() first re-enables the Winmgmt service if it is disabled and reads
 * the logical disks. It then creates one service, registry or fsutil item per setting, all sharing
 * a single BackupEngine, and keeps only those that report Available. Each kept child's itemChanged
 * goes to child_itemChanged, which forwards it as this object's own change unless a bulk
 * optimize() or restore() is running; during those, the changeAll flag swallows per-child events
 * so that one summary event is raised at the end. Items is null until initial() runs, and the
 * aggregate members treat a null list as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Management;
using System.ServiceProcess;
using System.Runtime;
using Controller.Interfaces;
using MyLog;
using Controller.SmartData;

namespace Controller
{
    /// <summary>
    /// Aggregates every tuning item. Items holds all of them; optimizeAllItems holds only those that
    /// optimize() applies in bulk and that isOptimized checks.
    /// </summary>
    public class SSDControl : OptimizerItem
    {

        /// <summary>
        /// Raised at the end of each initial() call, after all items are created; only handlers
        /// attached before the call see it.
        /// </summary>
        public event InitializationFinished initializationFinished;
        /// <summary>
        /// Raised after every updateDrives(), including the one made inside initial().
        /// </summary>
        public event DrivesUpdated drivesUpdated;

        /// <summary>
        /// Disks from the last successful updateDrives(); stays null if that call threw during
        /// initial().
        /// </summary>
        private List<LogicalDisk> disks;
        /// <summary>
        /// Every available child item in display order, with manual ones included; null until
        /// initial() creates it.
        /// </summary>
        private List<OptimizerItem> items;
        /// <summary>
        /// Subset of items that optimize() applies and isOptimized checks; items flagged Manually
        /// are never added here.
        /// </summary>
        private List<OptimizerItem> optimizeAllItems = new List<OptimizerItem>();
		
		#region properties

		/// <summary>
		/// Returns the internal list itself, so adding or removing through it changes what
		/// isEnabled, restore() and NumItems see.
		/// </summary>
		public List<OptimizerItem> Items
        {
            get
            {
                return this.items;
            }

        }

        /// <summary>
        /// Null until updateDrives() has succeeded at least once.
        /// </summary>
        public List<LogicalDisk> LogicalDisks
        {
            get
            {
                return this.disks;
            }
		}

        #endregion properties

        #region services/features
		
		private ServiceItem defragmentationService;
		private ServiceItem indexService;
		
		private RegistryItem ntfsAccessTime;
        /// <summary>
        /// Holds the SysMain service item, when that service exists, together with the Prefech
        /// registry item, and is listed as a single entry.
        /// </summary>
        private OptimizerItemContainer prefetch;	
		private RegistryItem bootDefrag;
		private RegistryItem eventLogging;
		private RegistryItem systemrestore;
		private RegistryItem shortNames;
		private FsutilItem trim;
		

        #endregion services/features
		
        /// <summary>
        /// Set for the duration of optimize() and restore() so child_itemChanged drops per-child
        /// events and only the summary event is raised.
        /// </summary>
        private bool changeAll = false;
		
		
		public void initial()
        {
            // The service list is captured once here and searched by name for every service item
            // below.
            List<ServiceController> serviceControllers = new List<ServiceController>(ServiceController.GetServices());
			try
            {
                ServiceController sc = serviceControllers.Find(delegate(ServiceController p)
                {
                    return p.ServiceName.Equals("Winmgmt");
                });
                // Only a disabled Winmgmt is changed; one that is enabled but stopped is left as
                // it is. This happens before updateDrives() runs.
                if (sc != null && ServiceStartController.serviceDisabled(sc))
                {
                    ServiceHelper.ChangeStartMode(sc, ServiceStartMode.Automatic);

                    // Start is called only when the service is not already running.
                    if (sc.Status != ServiceControllerStatus.Running)
                    {
                        sc.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged and initialization carries on with the drives and
                // items.
                MyLog.Logging.Log(ex);
            }
			
            // Drive errors are logged and do not stop item creation; disks then keeps its previous
            // value.
            try
            {
                this.updateDrives();
            }
            catch (Exception ex)
            {
                MyLog.Logging.Log(ex);
            }

            this.displayName = "Alle Optimierungen";
            this.description = "Alle";
            this.items = new List<OptimizerItem>();
			
            // Created and initialized before any child, because every child constructor below
            // receives this same engine.
            this.backupEngine = new BackupEngine();
			this.backupEngine.initial();
			#region services
						
			// Each service item is built in its own try block, so a failure for one service does
			// not skip the rest.
			try
            {
                ServiceController wsearch = serviceControllers.Find(delegate(ServiceController p)
                {
                    return p.ServiceName.Equals("WSearch");
                });

                if (wsearch != null)
                {
                    this.indexService = new ServiceItem(wsearch, new List<String>() { ServiceItem.StartMode.Manual, ServiceItem.StartMode.Disabled }, ServiceControllerStatus.Stopped, this.backupEngine);
                    if (this.indexService.Available)
                    {
                        this.indexService.itemChanged += new ItemChanged(this.child_itemChanged);
                        // Manually keeps indexing out of optimizeAllItems: it appears in the list but is
                        // not switched by optimize().
                        this.indexService.Manually = true;
                        this.Items.Add(this.indexService);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Logging.Log(ex);
            }
			
			try
            {
                ServiceController dfrgsvc = serviceControllers.Find(delegate(ServiceController p)
                {
                    return p.ServiceName.Equals("defragsvc");
                });

                if (dfrgsvc != null)
                {
                    this.defragmentationService = new ServiceItem(dfrgsvc, new List<String>() { ServiceItem.StartMode.Manual, ServiceItem.StartMode.Disabled }, ServiceControllerStatus.Stopped, this.backupEngine);
                    if (this.defragmentationService.Available)
                    {
                        this.defragmentationService.itemChanged += new ItemChanged(this.child_itemChanged);
                        // The defragmentation service takes part in bulk optimize(), unlike
                        // indexing.
                        this.optimizeAllItems.Add(this.defragmentationService);

                        this.Items.Add(this.defragmentationService);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Logging.Log(ex);
            }
			
			try
            {
                ServiceController superfetch = serviceControllers.Find(delegate(ServiceController p)
                {
                    return p.ServiceName.Equals("SysMain");
                });

                if (superfetch != null)
                {
                    // This item is not checked for Available or wired to child_itemChanged on its
                    // own; it reaches the lists only through the prefetch container.
                    ServiceItem superfetchService = new ServiceItem(superfetch, new List<String>() { ServiceItem.StartMode.Manual, ServiceItem.StartMode.Disabled }, ServiceControllerStatus.Stopped, this.backupEngine);
                    String containerName = "Prefech";
                    String containerDescription = "PrefechDescription";
                    List<OptimizerItem> items = new List<OptimizerItem>();
                    items.Add(superfetchService);
                    this.prefetch = new OptimizerItemContainer(containerName, containerDescription, items);
                }
            }
            catch (Exception ex)
            {
                MyLog.Logging.Log(ex);
            }
			
			#endregion services
			#region registry items
			
			String nameAccessTime = "NtfsAccessTime";
            String descriptionAccessTime = "NtfsAccessTimeDescription"; 
			RegKey regEditAccessTime = new RegKey(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\FileSystem", "NtfsDisableLastAccessUpdate", RegistryValueKind.DWord, "1", "0", true, false, true);
            ntfsAccessTime = new RegistryItem(nameAccessTime, descriptionAccessTime, regEditAccessTime, this.backupEngine);
            // Registry items, like services, join the lists only when Available; an unavailable
            // one is still created and kept in its field.
            if (this.ntfsAccessTime.Available)
            {
                this.ntfsAccessTime.itemChanged += new ItemChanged(this.child_itemChanged);
                this.optimizeAllItems.Add(this.ntfsAccessTime);

                this.Items.Add(this.ntfsAccessTime);
            }
			
			String namePrefetch = "Prefech";
            String descriptionPrefetch = "PrefechDescription"; 
			RegKey regEditPrefetch = new RegKey(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnableSuperFetch", RegistryValueKind.DWord, "0", "0", true, false, false, false);
            RegKey regEditPrefetch2 = new RegKey(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Memory Management\\PrefetchParameters", "EnablePrefetcher", RegistryValueKind.DWord, "0", "0", true, false, false, false);
            List<RegKey> prefetchKeys = new List<RegKey>();
            prefetchKeys.Add(regEditPrefetch);
            prefetchKeys.Add(regEditPrefetch2);
            RegistryItem superfetchOnOff = new RegistryItem(namePrefetch, descriptionPrefetch, prefetchKeys, this.backupEngine);
            // If SysMain was missing or its setup threw, the container is created here with a null
            // item list before the registry item is added.
            if (this.prefetch == null)
            {
                this.prefetch = new OptimizerItemContainer(namePrefetch, descriptionPrefetch, null);
            }

            this.prefetch.addItem(superfetchOnOff);
            // Checked only after addItem, once the container also holds the registry item.
            if (this.prefetch.Available)
            {
                this.prefetch.itemChanged += new ItemChanged(this.child_itemChanged);
                this.optimizeAllItems.Add(this.prefetch);

                this.Items.Add(this.prefetch);
            }
			
			String nameBootDefrag = "Bootdefrag";
            String descriptionBootDefrag = "BootDefragDescription";
			RegKey regEditBootDefrag = new RegKey(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Dfrg\\BootOptimizeFunction", "Enable", RegistryValueKind.String, "N", "Y", true, true, false);
            this.bootDefrag = new RegistryItem(nameBootDefrag, descriptionBootDefrag, regEditBootDefrag, this.backupEngine);
            if (this.bootDefrag.Available)
            {
                this.bootDefrag.itemChanged += new ItemChanged(this.child_itemChanged);
                this.optimizeAllItems.Add(this.bootDefrag);

                this.Items.Add(this.bootDefrag);
            }
			
			String nameEventLog = "EventLogging";
            String descriptionEventLog = "EventLoggingDescription";
			RegKey regEditEvents = new RegKey(Registry.LocalMachine, "SOFTWARE\\Microsoft\\WBEM\\CIMOM", "EnableEvents", RegistryValueKind.DWord, "0", "1", false, false, false);
            RegKey regEditLogging = new RegKey(Registry.LocalMachine, "SOFTWARE\\Microsoft\\WBEM\\CIMOM", "Logging", RegistryValueKind.String, "0", "1", false, false, false);
            List<RegKey> eventLoggingKeys = new List<RegKey>();
            eventLoggingKeys.Add(regEditEvents);
            eventLoggingKeys.Add(regEditLogging);
            this.eventLogging = new RegistryItem(nameEventLog, descriptionEventLog, eventLoggingKeys, this.backupEngine);
            if (this.eventLogging.Available)
            {
                this.eventLogging.itemChanged += new ItemChanged(this.child_itemChanged);
                this.optimizeAllItems.Add(this.eventLogging);

                this.Items.Add(this.eventLogging);
            }
			
			String nameSysResto = "SystemRestore";
            String descriptionSysResto = "SystemRestoreDescription";
			RegKey regEditSysResto = new RegKey(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\SystemRestore", "DisableSR", RegistryValueKind.DWord, "1", "0", true, false, true);
            RegKey regEditSysRestoSvc = new RegKey(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Services\\SR", "Start", RegistryValueKind.DWord, "4", "0", true, false, false);
            this.systemrestore = new RegistryItem(nameSysResto, descriptionSysResto, regEditSysResto,  this.backupEngine);
            if (this.systemrestore.Available)
            {
                this.systemrestore.itemChanged += new ItemChanged(this.child_itemChanged);
                // System restore is listed but, like indexing, stays out of optimizeAllItems.
                this.systemrestore.Manually = true;
                this.Items.Add(this.systemrestore);
            }
			
			String nameShortNames = "ShortNames";
            String descriptionShortNames = "ShortNamesDescription";
			RegKey regEditShortnames = new RegKey(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\FileSystem", "NtfsDisable8dot3NameCreation", RegistryValueKind.DWord, "1", "0", true, false, true);
            this.shortNames = new RegistryItem(nameShortNames, descriptionShortNames, regEditShortnames, backupEngine);
            if (this.shortNames.Available)
            {
                this.shortNames.itemChanged += new ItemChanged(this.child_itemChanged);
                this.optimizeAllItems.Add(this.shortNames);

                this.Items.Add(this.shortNames);
            }
			
			#endregion registry items
			#region fsutil items
			
			// The fsutil item named trim joins both Items and optimizeAllItems when available.
			this.trim = new FsutilItem("trim", "trimDescription", backupEngine);
            if (this.trim.Available)
            {
                this.trim.itemChanged += new ItemChanged(this.child_itemChanged);
                this.Items.Add(this.trim);
                this.optimizeAllItems.Add(this.trim);
            }
			
			#endregion fsutil items
			
			// Raised only after all items exist, so handlers can read Items and the status
			// properties.
			if (this.initializationFinished != null)
            {
                this.initializationFinished();
            }
			
		}

        public void updateDrives()
        {
            // Replaces the whole list; existsSSD and getDriveReport read whatever this returns.
            this.disks = Smart.getLogicalDisks(false);
            if (this.drivesUpdated != null)
            {
                this.drivesUpdated();
            }
        }

        /// <summary>
        /// True as soon as one disk has a drive with isSSD set; false when disks is null or empty,
        /// or when no drive qualifies.
        /// </summary>
        public bool existsSSD
        {
            get
            {
                if (this.disks != null && this.disks.Count > 0)
                {
                    foreach (LogicalDisk d in this.disks)
                    {
                        if (d.Drive != null && d.Drive.isSSD)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Builds one line per disk whose drive has a name, each followed by Environment.NewLine;
        /// returns an empty string when nothing qualifies. For example, two disks on drives named A
        /// and B give "A", newline, "B", newline. A drive shared by two disks appears once per
        /// disk.
        /// </summary>
        public String getDriveReport()
        {
            String report = "";
            if (this.disks != null && this.disks.Count > 0)
            {
                foreach (LogicalDisk d in this.disks)
                {
                    if (d.Drive != null && !String.IsNullOrEmpty(d.Drive.Name))
                    {
                        report += d.Drive.Name + System.Environment.NewLine ;
                    }
                }
            }

            return report;
        }


        /// <summary>
        /// Handler for every child's itemChanged: passes success and error on through OnChange,
        /// except while changeAll is set.
        /// </summary>
        private void child_itemChanged(bool success, String error)
        {
            if (!this.changeAll)
            {
                this.OnChange(success, error);
            }
        }



        #region overrides

        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        /// </summary>
        public override string getStatusString
        {
            get
            {
                string status = Configuration.Config.LanguageManager.GetTranslation("Status", "Status") + ": ";
                // Because Active follows isEnabled, one enabled child makes the whole composite
                // read Active.
                if (this.isEnabled)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Active", "Active");
                }

                return status + Configuration.Config.LanguageManager.GetTranslation("Deactive", "Deactive");
            }
        }

        /// <summary>
        /// true if at least one available item is enabled
        /// </summary>
        public override bool isEnabled
        {
            get
            {
                if (this.items != null && this.items.Count > 0)
                {
                    foreach (OptimizerItem item in this.items)
                    {
                        if (item.Available && item.isEnabled)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only optimizeAllItems count, and unavailable ones are ignored. An empty list reads as
        /// optimized.
        /// </summary>
        public override bool isOptimized
        {
            get 
            {
                if(this.optimizeAllItems != null && this.optimizeAllItems.Count > 0)
                {
                    foreach (OptimizerItem item in this.optimizeAllItems)
                    {
                        if (item.Available && !item.isOptimized)
                        {
                            return false;
                        }
                    }
                }
                
                return true;
            }
        }

        /// <summary>
        /// Calls optimize(true) on each bulk item that is not yet optimized, then reads isOptimized
        /// again to judge the result, so an item that stays unoptimized marks the run as failed.
        /// Child events are swallowed by changeAll, and one summary event follows when throwEvent
        /// is set. Example: of three items, one is already optimized and one stays unoptimized, so
        /// optimize is called twice and the event carries "Changing failed!". The method returns
        /// null in every case.
        /// </summary>
        public override Controller.BackupItems.IBackupItem optimize(bool throwEvent)
        {
			// An empty or missing list returns before any event is raised.
			if(this.optimizeAllItems == null || this.optimizeAllItems.Count <= 0)
			{
				return null;
			}      
			this.changeAll = true;
            bool success = true;

            // Optimierungen durchführen
            foreach (OptimizerItem item in this.optimizeAllItems)
            {
                // Already optimized items are skipped, so repeated calls do no extra work. Every
                // item here was Available when it was added, so no availability check is repeated.
                if (!item.isOptimized)
                {
                    item.optimize(true);
                    if (!item.isOptimized)
                    {
                        success = false;
                    }
                }
            }

            this.changeAll = false;	
			
            if (throwEvent)
            {
                this.OnChange(success, success ? null : "Changing failed!");
            }
			
			return null;
        }

        /// <summary>
        /// Walks all Items, manual ones included, and restores each item that has a backup; the
        /// result is false if any restore reports failure. Example: A restores, B fails, and C has
        /// no backup, so the method returns false and the event text is "Restore failed " plus
        /// DisplayName.
        /// </summary>
        public override bool restore(bool throwEvent)
        {
			// A missing or empty list counts as a successful restore and raises no event.
			if(this.items == null || this.items.Count <= 0)
			{
				return true;
			}     
			this.changeAll = true;
            bool success = true;
            foreach (OptimizerItem item in this.items)
            {
                if (item.backupExists)
                {
                    if (!item.restore(true))
                    {
                        success = false;
                    }
                }
            }
            this.changeAll = false;

            if (throwEvent)
            {
                this.OnChange(success, success ? null : "Restore failed " + DisplayName);
            }

            return success;
        }

        /// <summary>
        /// True if any available item has a backup; restore() walks the same list.
        /// </summary>
        public override bool backupExists
        {
            get 
            {
                if (this.items != null && this.items.Count > 0)
                {
                    foreach (OptimizerItem item in this.items)
                    {
                        if (item.Available && item.backupExists)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        #endregion overrides

        #region childstatus

        /// <summary>
        /// Counts every listed item, manual ones included; returns 0 before initial().
        /// </summary>
        public int NumItems
        {
            get
            {
                if (this.items == null || this.items.Count == 0)
                {
                    return 0;
                }
                return this.items.Count;
            }

        }

        /// <summary>
        /// Counts optimized items across all of Items rather than optimizeAllItems, so it can
        /// disagree with isOptimized. Example: if indexing is not optimized but every other item
        /// is, NumOptimized is NumItems minus 1 while isOptimized is still true.
        /// </summary>
        public int NumOptimized
        {
            get
            {

                if (this.items == null || this.items.Count == 0)
                {
                    return 0;
                }
                int num = 0;
                foreach (OptimizerItem item in this.items)
                {
                    if (item.isOptimized)
                    {
                        num++;
                    }
                }
                return num;
            }
        }
		
		#endregion childstatus
    }

    /// <summary>
    /// Parameterless callback for drivesUpdated, raised after updateDrives() refreshes the disk
    /// list.
    /// </summary>
    public delegate void DrivesUpdated();
    /// <summary>
    /// Parameterless callback for initializationFinished, raised at the end of initial().
    /// </summary>
    public delegate void InitializationFinished();
}
