// Stand-in for Windows' fsutil.exe, only for the trim setting: "behavior query
// disabledeletenotify" prints "DisableDeleteNotify = N", and "behavior set disabledeletenotify N"
// stores N where Windows keeps it, the value DisableDeleteNotify under
// HKLM\SYSTEM\CurrentControlSet\Control\FileSystem.
using System;
using Microsoft.Win32;

static class Program
{
    private const string FileSystemKey = @"SYSTEM\CurrentControlSet\Control\FileSystem";

    static int Main(string[] args)
    {
        string command = string.Join(" ", args).ToLowerInvariant();
        int value;
        if (command == "behavior query disabledeletenotify")
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FileSystemKey))
                value = Convert.ToInt32(key == null ? 0 : key.GetValue("DisableDeleteNotify", 0));
            Console.WriteLine("DisableDeleteNotify = " + value);
            return 0;
        }
        if (args.Length == 4 && command.StartsWith("behavior set disabledeletenotify ") && int.TryParse(args[3], out value) && (value == 0 || value == 1))
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FileSystemKey))
                key.SetValue("DisableDeleteNotify", value);
            Console.WriteLine("DisableDeleteNotify = " + value);
            return 0;
        }
        Console.Error.WriteLine("Usage: fsutil behavior query|set disabledeletenotify [0|1]");
        return 1;
    }
}
