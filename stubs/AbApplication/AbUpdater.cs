// Stand-in for the maker's AbUpdater library and the vendor's update service, which can't be had:
// it finds no update, and its dialog says so.
using System.Drawing;
using System.Windows.Forms;
using AbCommons.Enums;
using AbFlexTrans;
using AbSettingsKeeper;

namespace AbUpdater
{
    public class ManualUpdateCheck
    {
        public ManualUpdateCheck(string appName, float version, LicenseTypeEnum license, LanguageInfo language, SettingsKeeper keeper)
        {
        }

        public void DownloadUpdateInfo()
        {
        }

        public bool HasMajorUpdate()
        {
            return false;
        }

        public bool HasSettingsUpdate()
        {
            return false;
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
            ClientSize = new Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.Add(new Label { Text = "No update available.", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }
}
