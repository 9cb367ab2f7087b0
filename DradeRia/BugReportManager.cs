/*
 * Shows an error-report dialog for an exception, builds a plain-text report from it and posts that
 * report to a server. Show stores the exception and first checks its message for a font-style
 * error. For such an error it looks up the font in an online index, and when local font files are
 * missing or fail their MD5 check it offers a download dialog instead of the report dialog.
 * BugForm calls back into this manager: AdditionalInfosEntered stores the user's email and note,
 * and GetMessage and SendMessage then read those fields along with the stored exception. Show must
 * therefore run before a report is built or sent.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using AbCommons;
using AbCommons.Internet;
using AbFlexTrans;
using System.Security.Cryptography;
using System.Collections.Generic;
using AbCommons.Enums;

namespace DradeRia
{
	public enum WindowsVersionBitness
	{
		X32Bit = 0,
		X64Bit
	}

	public enum WindowsVersion
	{
		UnknownVersion = 0,
		Win98,
		WinME,
		Win2000,
		WinNT,
		WinServer2003,
		WinXP,
		Win7,
		WinVista
	}

	/// <summary>
	/// One font file to fetch: its download address, the font name it belongs to and the expected
	/// MD5 hex string taken from the index.
	/// </summary>
	struct FontInformation
	{
		public string url;
		public string name;
		public string hash;
	}

	/// <summary>
	/// Manager für Fehlerberichte.
	/// </summary>
	public class BugReportManager
	{
		#region Member

		private String appName = "";
		private float currentAppVersion = 1.0f;

		LanguageInfo language;
		LicenseTypeEnum licenseType = LicenseTypeEnum.Shareware;

		/// <summary>
		/// email and message start empty and are filled only when BugForm raises
		/// AdditionalInfosEntered; GetMessage and SendMessage read them.
		/// </summary>
		private String email = "";
		private String message = "";
		/// <summary>
		/// Set by Show and read by GetMessage, which uses it without a null check, so a report can
		/// only be built after Show has run.
		/// </summary>
		private Exception exception;

		/// <summary>
		/// Passed to each BugForm as its details flag; only the five-parameter constructor sets it,
		/// so under the other constructors it stays false.
		/// </summary>
		private readonly bool enableDetails;

		/// <summary>
		/// Set through Show(Exception, bool) and passed to each BugForm. When it is true and a
		/// UserTriggeredUpdate handler is attached, SendMessage raises that event instead of
		/// posting a report.
		/// </summary>
		private bool updateAvailable = false;

		public EventHandler UserTriggeredUpdate;
		#endregion

		#region Konstruktoren + Initierung

		/// <summary>
		/// Initialsierungsmethode BugReportManager.
		/// </summary>
		/// <param name="appName">Applikationsname</param>
		/// <param name="currentAppVersion">aktuelle Versinon</param>
		/// <param name="licenseType">Lizenztyp (z.B. Free oder Premium)</param>
		public BugReportManager(String appName, float currentAppVersion, LicenseTypeEnum licenseType, LanguageInfo language) 
		{
			InitBRM(appName, currentAppVersion, licenseType, language);
		}

		/// <summary>
		/// Initialsierungsmethode BugReportManager.
		/// </summary>
		/// <param name="appName">Applikationsname</param>
		/// <param name="currentAppVersion">aktuelle Versinon</param>
		/// <param name="licenseType">Lizenztyp (z.B. Free oder Premium)</param>
		/// <param name="language">Die aktuell verwendete Sprache</param>
		/// <param name="enableDetailsButton">Bestimmt, ob der Details-Button auf dem BugForm angezeigt wird, oder nicht</param>
		public BugReportManager(String appName, float currentAppVersion, LicenseTypeEnum licenseType, LanguageInfo language, bool enableDetailsButton)
		{
			InitBRM(appName, currentAppVersion, licenseType, language);

			this.enableDetails = enableDetailsButton;
		}


		/// <summary>
		/// Initialsierungsmethode BugReportManager.
		/// </summary>
		/// <param name="appName">Applikationsname.</param>
		/// <param name="currentAppVersion">Aktuelle Applikationsversion.</param>
		/// <param name="licenseType">Lizenztyp (z.B. Free oder Premium).</param>
		public BugReportManager(String appName, float currentAppVersion, LicenseTypeEnum licenseType)
		{
			// Without a language argument, the best-matching language is guessed through
			// AbFlexTrans before the shared initialisation runs.
			AbFlexTrans.AbFlexTrans abFlexTrans = new AbFlexTrans.AbFlexTrans();
			LanguageInfo info = abFlexTrans.GetBestLanguageAutoGuess();

			InitBRM(appName, currentAppVersion, licenseType, info);
		}

		/// <summary>
		/// Shared by every constructor. It does not touch enableDetails, which is readonly and can
		/// only be set in a constructor body.
		/// </summary>
		private void InitBRM(String appName, float currentAppVersion, LicenseTypeEnum licenseType, LanguageInfo language)
		{
			this.appName = appName;
			this.currentAppVersion = currentAppVersion;
			this.licenseType = licenseType;

			this.language = language;
		}

		#endregion

		#region Ausgabe/AppException

		/// <summary>
		/// Zeigt die Fehlerreport Form an.
		/// </summary>
		/// <param name="e">Die Exception.</param>
		public bool Show(Exception e)
		{
			// Stored before anything else so that GetMessage has an exception to read once a
			// dialog is open.
			exception = e;
            
            //Prüfung auf Schriftart-Fehler
            string fontName = "";
		    bool isFontError = CheckForFontError(e, ref fontName);
            if (isFontError) // true, wenn ja
            {
                // True only when the download dialog was shown. A missing installer, no
                // connection, a lookup failure or having no files to fetch all give false, and the
                // report dialog appears instead.
                bool fontUpdateExists = CheckForFontUpdate(fontName);
                if (!fontUpdateExists)
                {
                    BugForm bugFormFont = new BugForm(language, this, enableDetails);
                    bugFormFont.UpdateAvailable = updateAvailable;
					bugFormFont.AdditionalInfosEntered += new BugForm.DelAdditionalInfosEntered(AdditionalInfosEntered);
                    bugFormFont.ShowDialog();
                }
                // For a font error both branches end here, so the report dialog appears at most
                // once. Show returns true on every path, whether or not a dialog was shown.
                return true;//bei Schriftart-Fehler bugForm nicht nochmal anzeigen
            }
        
			BugForm bugForm = new BugForm(language, this, enableDetails);
			bugForm.UpdateAvailable = updateAvailable;
			bugForm.AdditionalInfosEntered += new BugForm.DelAdditionalInfosEntered(AdditionalInfosEntered);
			bugForm.ShowDialog();
		    return true;
		}

        /// <summary>
        /// Prüft, ob Dateien der Schriftart heruntergeladen werden müssen, und zeigt dann den Download-Dialog an.
        /// </summary>
        /// <param name="name">Name der Font</param>
        /// <returns>true, falls der Download-Dialog angezeigt wurde</returns>
        private bool CheckForFontUpdate(string name)
        {
            try
            {
                // The download dialog starts this installer, so without it the check ends early
                // and the report dialog is used.
                string exe = System.Windows.Forms.Application.StartupPath + "\\AbFontInstaller.exe";
                if (!File.Exists(exe)) return false;

                bool isOnline = InternetTools.IsOnline();
                if (!isOnline) return false;

                // The index is read from the update server with DTD processing ignored. Any
                // network or XML error lands in the catch and gives false.
                XmlDocument xmlDoc = new XmlDocument();
                using (XmlTextReader reader = new XmlTextReader("https://www.updates.example/updatedata/fonts/fontsindex.xml"))
                {
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    xmlDoc.Load(reader);
                }

                List<FontInformation> fontInfos = new List<FontInformation>();

                XmlNodeList fontNodes = xmlDoc.SelectNodes("/fontsindex/font");
                if (fontNodes != null)
                {
                    foreach (XmlNode fontNode in fontNodes)
                    {
                        XmlNode nameNode = fontNode.SelectSingleNode("name");
                        if (nameNode != null)
                        {
                            string fontName = nameNode.InnerText.Trim();

                            // Names are compared case-insensitively, e.g. an index entry 'Arial'
                            // matches a parsed name 'arial'.
                            if (fontName.ToLower().Equals(name.ToLower()))
                            {
                                XmlNodeList fileNodes = fontNode.SelectNodes("file");
                                if (fileNodes != null)
                                {
                                    foreach (XmlNode fileNode in fileNodes)
                                    {
                                        XmlNode urlNode = fileNode.SelectSingleNode("url");
                                        if (urlNode != null)
                                        {
                                            string url = urlNode.InnerText.Trim();

                                            XmlNode md5Node = fileNode.SelectSingleNode("md5hash");
                                            if (md5Node != null)
                                            {
                                                string md5Hash = md5Node.InnerText.Trim();
                                                // A file is queued when it is absent locally or its
                                                // content hash differs. Files whose url or md5hash
                                                // element is missing are skipped.
                                                if (!FontFileExists(url) || !IsFontHashCorrect(url, md5Hash))
                                                {
                                                    fontInfos.Add(new FontInformation{hash = md5Hash, name = name, url = url});
                                                }
                                            }
                                        }
                                    }

                                    // The list lives outside the font loop, so a matching entry
                                    // with nothing to fetch lets the search go on to later entries
                                    // of the same name. The first matching entry that leaves files
                                    // queued opens the dialog.
                                    if (fontInfos.Count > 0)
                                    {
                                        //Es sind Fonts vorhanden, die heruntergeladen und installiert werden müssen
                                        ShowFontsDownloadForm(fontInfos);
                                        return true;
                                    }
                                }
                             }
                        }
                    }
                } 
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// BitConverter gives uppercase hex pairs joined by dashes. After the dashes are removed,
        /// the 32-character string is compared case-sensitively, so the index hash must be
        /// uppercase to match. Unresolvable paths and read errors count as a mismatch.
        /// </summary>
        private static bool IsFontHashCorrect(string url, string fileHash)
        {
            try
            {
                string filePath = GetFontFilePath(url);
                if (filePath == null) return false;

                MD5CryptoServiceProvider check = new MD5CryptoServiceProvider();
                byte[] hashBytes;
                using (FileStream fs = File.OpenRead(filePath))
                {
                    hashBytes = check.ComputeHash(fs);
                }
                string computedHash = BitConverter.ToString(hashBytes).Replace("-", "");

                return fileHash.Equals(computedHash);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        private static bool FontFileExists(string url)
        {
            string filePath = GetFontFilePath(url);
            if (filePath == null) return false;

            return File.Exists(filePath);
        }

        /// <summary>
        /// Strips the update-server font folder prefix from the URL to get a file name, then
        /// resolves it under the fonts folder next to the executable. It returns null when the full
        /// path leaves that folder or when resolving throws. E.g. a remainder of 'x/arial.ttf'
        /// gives fonts\x\arial.ttf, while '..\a.ttf' resolves beside fonts and is rejected.
        /// </summary>
        private static string GetFontFilePath(string url)
        {
            try
            {
                string fileName = url.Replace("http://www.updates.example/updatedata/fonts/", "");
                string fontsDir = Path.GetFullPath(System.Windows.Forms.Application.StartupPath + "\\fonts");
                string filePath = Path.GetFullPath(fontsDir + "\\" + fileName);
                // The trailing separator keeps a sibling folder such as 'fonts2' from passing the
                // StartsWith test.
                string prefix = fontsDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!filePath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return null;
                return filePath;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void ShowFontsDownloadForm(ICollection<FontInformation> downloadUrls)
        {
            if (downloadUrls == null) return;
            if (downloadUrls.Count == 0) return;

            // Flattens the entries into url/hash pairs for the dialog, e.g. two entries give
            // {url1, hash1, url2, hash2}. The name shown is the last entry's, and every entry
            // built by CheckForFontUpdate carries the same name.
            string[] urls = new string[downloadUrls.Count * 2];
            string name = "";
            int count = 0;
            foreach (FontInformation info in downloadUrls)
            {
                name = info.name;
                urls[count++] = info.url;
                urls[count++] = info.hash;
            }

            FontsDownloadForm downloadForm = new FontsDownloadForm(language, urls, name);
            downloadForm.ShowDialog();
        }
        /// <summary>
        /// Recognises the German and English texts of the font-style ArgumentException, which must
        /// include the type name, and cuts the font name out with two replacements. E.g.
        /// 'System.ArgumentException - Font 'Arial' does not support style 'Regular'.' first loses
        /// everything up to the opening quote, then everything from the closing quote on, leaving
        /// 'Arial'. fontName is only written when true is returned.
        /// </summary>
        private static bool CheckForFontError(Exception e, ref string fontName)
		{
            try
            {
                string errorMessage = e.Message;
                Regex germanFontError = new Regex(@"System.ArgumentException - Die Schriftart [\w\s]+ unters");
                Regex englishFontError = new Regex(@"System.ArgumentException - Font [\\]?[']?[\w\s]+[\\]?[']? does not support style");

                if (germanFontError.IsMatch(errorMessage))
                {
                    fontName = Regex.Replace(errorMessage, @"System.ArgumentException - Die Schriftart\s*", "");
                    fontName = Regex.Replace(fontName, @"\s*unters[\w\s]*.*", "");
                    return true;
                }
                if (englishFontError.IsMatch(errorMessage))
                {
                    fontName = Regex.Replace(errorMessage, @"System.ArgumentException - Font [\\]?[']?[\s]*", "");
                    fontName = Regex.Replace(fontName, @"[\\]?[']? does not support style [\\]?[']?[\w\s]*[\\]?[']?[\w\s].*", "");
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
		}

		/// <summary>
		/// Records whether an update exists before showing the dialog. The value stays on the
		/// instance, so later calls to Show(Exception) reuse it.
		/// </summary>
		public bool Show(Exception e, bool updateAvailable)
		{
			this.updateAvailable = updateAvailable;
			return Show(e);
		}

		private void AdditionalInfosEntered(string email, string message)
		{
			this.email = email;
			this.message = message;
		}

		/// <summary>
		/// Assembles the report from the stored settings, the user's email and note, the exception
		/// and the OS version string. An inner exception is appended through its ToString, so its
		/// stack trace is included. The version float uses the current culture, so 1.5 may read
		/// 1,5. The Message section is added only for a non-empty note.
		/// </summary>
		internal string GetMessage()
		{
			string msg = "Error Report: \n\n";

			msg += "\nApplication: " + appName;
			msg += "\nVersion: " + currentAppVersion;
			msg += "\nLanguage: " + language.LanguageName;
			msg += "\nLicense: " + licenseType;
			msg += "\n\nEmail: " + email + "\n\n";

			if (exception.InnerException != null)
			{
				msg += "\nException:\n " + exception.GetType().FullName+" - "+exception.Message+" - "+exception.InnerException;
			}
			else
			{
				msg += "\nException:\n " + exception.GetType().FullName + " - " + exception.Message;
			}

			msg += "\nSystem: " + GetVersionString();
			
			msg += "\n\nSource:\n " + exception.Source;
			msg += "\n\nStackTrace:\n " + exception.StackTrace;
			
			if (message != null && message.Length > 0)
			{
				msg += "\n\nMessage:\n " + message;
			}

			return msg;
		}

        /// <summary>
        /// Liefert die Version des Betriebssystems.
        /// </summary>
        /// <returns>Version des Systems.</returns>
        public string GetVersionString()
        {
            return WindowsVersionInfo.VersionString;
        }
    
		/// <summary>
        /// Sendet die eingegebenen Daten an den server.
        /// </summary>
        /// <returns>true, falls Senden erfolgreich, sonst false.</returns>
		public bool SendMessage()
		{
			return SendMessage(null);
		}

		/// <summary>
		/// Sendet die eingegebenen Daten an den server.
		/// </summary>
		/// <returns>true, falls Senden erfolgreich, sonst false.</returns>
		public bool SendMessage(Control sender)
		{
			//if a update is available, run the new instead of sending a report
			if (updateAvailable && UserTriggeredUpdate != null)
			{
				// The dialog that asked to send is hidden before the update handler runs. The
				// handler gets null for both sender and arguments, and no report is posted.
				if (sender != null)
				{
					sender.Visible = false;
				}
				
				UserTriggeredUpdate(null, null);
				return true;
			}

			try
			{
				// Any exception while building or posting, such as a missing Show call or a
				// network error, is caught below and reported as false.
				string message = GetMessage();
				
				PostSubmitter post = new PostSubmitter();
				post.Url = @"http://updates.example/updatedata/draderia/report.php";

				//non-Zero-Values
				post.PostItems.Add("message", message);
				// The email field is posted only when one was entered.
				if (!String.IsNullOrEmpty(this.email))
				{
					post.PostItems.Add("em", this.email);
				}

				post.Type = PostSubmitter.PostTypeEnum.Post;

				string responseFromServer = post.Post();
				// Success needs the server's reply to be 'true' after trimming, ignoring case; any
				// other body counts as failure.
				if(!responseFromServer.ToLower().Trim().Equals("true"))
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
