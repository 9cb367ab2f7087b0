namespace Controller.SmartData
{
    /// <summary>
    /// One volume (Win32_LogicalDisk) with the physical drive it lies on.
    /// </summary>
    public class LogicalDisk
    {
        public string DeviceID { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string FileSystem { get; set; }
        public decimal Size { get; set; }
        public decimal FreeSpace { get; set; }
        public int MediaType { get; set; }
        public Drive Drive { get; set; }

        /// <summary>
        /// Display name: label and drive letter, for example "System (C:)".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Label))
            {
                return Name;
            }
            return Label + " (" + Name + ")";
        }
    }
}
