// Stand-in for the maker's AbUpdater library, which can't be had: it fetches the application's
// update info from the vendor's update host (reached here through the stubs/VendorServer stand-in),
// compares the newest version with the running one, and its dialog says what came back.
// The info is a text file of two lines: the newest version (e.g. 1.3) and its download address.
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using AbCommons.Enums;
using AbCommons.Internet;
using AbFlexTrans;
using AbSettingsKeeper;

namespace AbUpdater
{
    public class ManualUpdateCheck
    {
        private readonly string infoUrl;
        private readonly Version running;

        public ManualUpdateCheck(string appName, float version, LicenseTypeEnum license, LanguageInfo language, SettingsKeeper keeper)
        {
            // "SSD Fresh" reads its info from http://www.updates.example/updatedata/ssdfresh/version.txt.
            infoUrl = "http://www.updates.example/updatedata/" + appName.Replace(" ", "").ToLowerInvariant() + "/version.txt";
            running = new Version(version.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Null until DownloadUpdateInfo succeeds.</summary>
        internal Version NewestVersion { get; private set; }
        internal string DownloadUrl { get; private set; }

        /// <summary>Throws when the host can't be reached or the info can't be read.</summary>
        public void DownloadUpdateInfo()
        {
            string[] lines;
            using (WebClient client = new WebClient())
                lines = client.DownloadString(infoUrl).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length < 2)
                throw new FormatException("The update info does not name a version and its download address.");
            NewestVersion = new Version(lines[0].Trim());
            DownloadUrl = lines[1].Trim();
        }

        /// <summary>The newest version has a higher major number, e.g. 2.0 against 1.2.</summary>
        public bool HasMajorUpdate()
        {
            return NewestVersion != null && NewestVersion.Major > running.Major;
        }

        /// <summary>The newest version is higher within the same major number, e.g. 1.3 against 1.2.</summary>
        public bool HasSettingsUpdate()
        {
            return NewestVersion != null && NewestVersion.Major == running.Major && NewestVersion > running;
        }
    }
}

namespace AbUpdater.GUI
{
    public class GuiBasedUpdateCheck : Form
    {
        public GuiBasedUpdateCheck(ManualUpdateCheck check, LanguageInfo language)
        {
            Text = "Update";
            ClientSize = new Size(320, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Label message = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(message);
            try
            {
                if (check.NewestVersion == null)
                    check.DownloadUpdateInfo();
            }
            catch (Exception e)
            {
                message.Text = "The update check failed: " + e.Message;
                return;
            }
            if (check.HasMajorUpdate() || check.HasSettingsUpdate())
            {
                message.Text = "Version " + check.NewestVersion + " is available.";
                Button download = new Button { Text = "Download", Dock = DockStyle.Bottom };
                download.Click += delegate { InternetTools.OpenURL(check.DownloadUrl); };
                Controls.Add(download);
            }
            else
            {
                message.Text = "This program is up to date.";
            }
        }
    }
}
