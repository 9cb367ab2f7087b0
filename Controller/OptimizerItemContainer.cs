using Controller.BackupItems;
using Controller.Interfaces;
using System.Collections.Generic;

namespace Controller
{
    /// <summary>
    /// Class to group n other optimizer items
    /// </summary>
    public class OptimizerItemContainer:OptimizerItem
    {
        private List<OptimizerItem> items;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName">name to display in gui (key to translate engine)</param>
        /// <param name="description">description to display in gui (key to translate engine)</param>
        /// <param name="items">child optimizer items</param>
        public OptimizerItemContainer(string displayName, string description, List<OptimizerItem> items)
        {
            this.displayName = displayName;
            this.description = description;
            this.items = items;

            // The group is available when at least one child is available; a null or empty list
            // leaves it unavailable.
            if (items != null)
            {
                foreach (OptimizerItem item in items)
                {
                    if (item.Available)
                    {
                        available = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// child items
        /// </summary>
        public List<OptimizerItem> Items
        {
            get { return items; }
            // Setting the list repeats the availability check from the constructor.
            set { items = value;
            available = false;
            if (items != null)
            {
                foreach (OptimizerItem item in items)
                {
                    if (item.Available)
                    {
                        available = true;
                        break;
                    }
                }
            }
            }
        }

        /// <summary>
        /// add an item on runtime 
        /// </summary>
        /// <param name="item">child item</param>
        public void addItem(OptimizerItem item)
        {
            if (items == null)
            {
                items = new List<OptimizerItem>();
            }

            items.Add(item);
            // One available child is enough to make the whole group available.
            if (item.Available)
            {
                available = true;
            }

        }


        /// <summary>
        /// string for status (mustn't be translatet string next to this) 
        /// </summary>
        public override string getStatusString
        {
            get {
                string status = Configuration.Config.LanguageManager.GetTranslation("Status", "Status") + ": ";
                // An empty group is reported as deactive, although isEnabled returns true for it.
                if (items == null || items.Count <= 0)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Deactive","Deactive");
                }
                bool active = false;
                foreach (OptimizerItem item in items)
                {
                    // Unavailable children are ignored, so a single enabled available child shows
                    // the whole group as active.
                    if (item.Available && item.isEnabled)
                    {
                        active = true;
                        break;
                    }
                }

                if (active)
                {
                    return status + Configuration.Config.LanguageManager.GetTranslation("Active", "Active");
                }

                return status + Configuration.Config.LanguageManager.GetTranslation("Deactive", "Deactive");
            }            
        }

        /// <summary>
        /// true if every available child item is optimized
        /// </summary>
        public override bool isOptimized
        {
            get {

                // With no children there is nothing left to optimize, so an empty group counts as
                // optimized.
                if (items == null || items.Count <= 0)
                {
                    return true;
                }
                foreach (OptimizerItem item in items)
                {
                    // Unavailable children are skipped, so they never keep the group from counting
                    // as optimized.
                    if (item.Available && item.isOptimized == false)
                    {
                        return false;
                    }

                }
                return true;
            }

        }


        /// <summary>
        /// true if at least one child item is enabled
        /// </summary>
        public override bool isEnabled
        {
            get {
                // An empty group counts as enabled.
                if (items == null || items.Count <= 0)
                {
                    return true;
                }
                foreach (OptimizerItem item in items)
                {
                    if (item.Available && item.isEnabled == true)
                    {
                        return true;
                    }

                }
                return false;
            }
        }


        /// <summary>
        /// Optimize all child items (not throw event!)
        /// </summary>
        /// <param name="throwEvent"></param>
        /// <returns>returns no backup, because every child item has its self backup item.</returns>
        public override IBackupItem optimize(bool throwEvent)
        {
            if (items == null || items.Count <= 0)
            {
                return null;
            }
            bool ok = true;
            foreach (OptimizerItem item in items)
            {
                // Only available children that are not yet optimized are changed, so optimized
                // children are not touched again.
                if (item.Available && item.isOptimized == false)
                {
                    // Children raise no events, so at most one event comes from the group. Their
                    // return values are dropped because each child keeps its own backup.
                    item.optimize(false); // not throw event
                    if (!item.isOptimized)
                    {
                        ok = false;
                    }
                }
            }

            if (throwEvent)
            {
                // A child that is still not optimized is reported as a failure.
                OnChange(ok, ok ? null : "Changing failed!");
            }
            return null;
        }

        /// <summary>
        /// restore all child items(not throw event!)
        /// </summary>
        /// <param name="throwEvent"></param>
        /// <returns></returns>
        public override bool restore(bool throwEvent)
        {
            if (items == null || items.Count <= 0)
            {
                return true;
            }

            bool ok = true;
            foreach (OptimizerItem item in items)
            {
                // Only children that hold a backup are restored; Available is not checked here.
                if (item.backupExists)
                {
                    // A failing child does not stop the loop, so the remaining children are still
                    // restored.
                    if (item.restore(false) == false)
                    {
                        ok = false;
                    }
                }
            }
            if (throwEvent)
            {
                // The event reports a failing child, as the return value does.
                OnChange(ok, ok ? null : "Restore failed " + DisplayName);
            }
            return ok;
        }


        /// <summary>
        /// true, when one child has an backup item
        /// </summary>
        public override bool backupExists
        {
            get
            {
                if (items == null || items.Count <= 0)
                {
                    return false;
                }
                foreach (OptimizerItem item in items)
                {
                    // Unlike restore, unavailable children are ignored here.
                    if (item.Available && item.backupExists)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        
    }
}
