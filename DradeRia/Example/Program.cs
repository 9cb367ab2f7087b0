using System;
using System.Windows.Forms;
using AbCommons.Enums;
using AbFlexTrans;
using DradeRia;

namespace Example
{
    /// <summary>
    /// Shows an error report for an exception whose message is given on the command line.
    /// Usage: Example.exe "message of the exception"
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            AbFlexTrans.AbFlexTrans languages = new AbFlexTrans.AbFlexTrans();
            LanguageInfo language = languages.GetBestLanguageAutoGuess() ?? languages.GetStandardLanguage();
            BugReportManager manager = new BugReportManager("DradeRia Example", 1.0f, LicenseTypeEnum.Shareware, language, true);
            try
            {
                throw new InvalidOperationException(args.Length > 0 ? args[0] : "Something went wrong");
            }
            catch (Exception e)
            {
                manager.Show(e);
            }
        }
    }
}
