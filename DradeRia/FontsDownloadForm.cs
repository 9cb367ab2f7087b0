/*
 * Dialog that offers to download and install a font that failed, showing the font name given by
 * the caller. The caller passes the flattened url/hash pairs built by BugReportManager. Localize
 * replaces the designer texts with entries from the language. The install button passes every
 * value as a quoted argument to AbFontInstaller.exe and waits for it before closing.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AbFlexTrans;

#endregion

namespace DradeRia {
    public class FontsDownloadForm : Form {
        private string fontName;

        private LanguageInfo lang;
        private string[] fontUrls;

        #region Designer

        private IContainer components;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Label lblHeadline1;
        private Label lblDesc;
        private PictureBox pictureBox2;
        private Label lblHeadline2;
        private Button btnInstall;
        private Button btnCancel;

        #endregion

        /// <summary>
        /// Without a language, Localize throws on the null field and its catch keeps the designer's
        /// German texts.
        /// </summary>
        public FontsDownloadForm() {
            InitializeComponent();
            Localize();
        }

        public FontsDownloadForm(LanguageInfo lang, string[] fontUrls, string name) {
            InitializeComponent();

            this.lang = lang;
            this.fontUrls = fontUrls;
            fontName = name;
            Localize();
        }

        private void Localize() {
            try {
                Text = lang.GetEntry("AbCore.DradeRia.DownloadAndInstallFont");
                lblHeadline1.Text = lang.GetEntry("AbCore.DradeRia.ProblemOccured1");
                lblHeadline2.Text = lang.GetEntry("AbCore.DradeRia.ProblemOccured2") + fontName;
                lblDesc.Text = lang.GetEntry("AbCore.DradeRia.InstallDescription");

                btnInstall.Text = lang.GetEntry("AbCore.DradeRia.DownloadInstall");
                btnCancel.Text = lang.GetEntry("AbCore.DradeRia.Cancel");
            } catch (Exception e) {
                Console.WriteLine(e);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }

        private void btnInstall_Click(object sender, EventArgs e) {
            // The form is hidden before the installer starts. If the installer is missing, the
            // method returns with the form still hidden.
            Hide();
            string exe = Application.StartupPath + "\\AbFontInstaller.exe";
            if (!File.Exists(exe)) return;

            string urlString = "";
            // Each value is wrapped in double quotes with any embedded quote removed, so it stays
            // one argument. E.g. {a.ttf, ABC} becomes "a.ttf" "ABC", and a null becomes an empty
            // quoted argument.
            foreach (string url in fontUrls) {
                urlString = urlString + "\"" + (url ?? "").Replace("\"", "") + "\" ";
            }
            urlString = urlString.Trim();

            try {
                try {
                    Process p = new Process {StartInfo = {UseShellExecute = true, FileName = exe, Arguments = urlString}};
                    p.Start();
                    // Waits at most 300000 ms (five minutes). After that the form closes even if
                    // the installer is still running.
                    p.WaitForExit(300000);
                } catch (Win32Exception exc) {
                    Console.WriteLine(exc);
                } catch (Exception exc) {
                    Console.WriteLine(exc);
                }

            } catch (Exception exc) {
                Console.WriteLine(exc);
            }

            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblHeadline2 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.lblHeadline1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnInstall = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.lblHeadline2);
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.lblDesc);
            this.panel1.Controls.Add(this.lblHeadline1);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(714, 108);
            this.panel1.TabIndex = 1;
            // 
            // lblHeadline2
            // 
            this.lblHeadline2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeadline2.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblHeadline2.Location = new System.Drawing.Point(84, 31);
            this.lblHeadline2.Name = "lblHeadline2";
            this.lblHeadline2.Size = new System.Drawing.Size(424, 24);
            this.lblHeadline2.TabIndex = 4;
            this.lblHeadline2.Text = "Eine Schriftart ist nicht korrekt installiert: Fontname";
            this.lblHeadline2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::DradeRia.Properties.Resources.Fonts;
            this.pictureBox2.Location = new System.Drawing.Point(12, 10);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(67, 72);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox2.TabIndex = 3;
            this.pictureBox2.TabStop = false;
            // 
            // lblDesc
            // 
            this.lblDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.Location = new System.Drawing.Point(85, 55);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(438, 44);
            this.lblDesc.TabIndex = 2;
            this.lblDesc.Text = "Sie können die fehlerhafte Schriftart herunterladen und installieren.";
            this.lblDesc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblHeadline1
            // 
            this.lblHeadline1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeadline1.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblHeadline1.Location = new System.Drawing.Point(84, 7);
            this.lblHeadline1.Name = "lblHeadline1";
            this.lblHeadline1.Size = new System.Drawing.Size(424, 24);
            this.lblHeadline1.TabIndex = 1;
            this.lblHeadline1.Text = "Es ist ein Problem aufgetreten";
            this.lblHeadline1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = global::DradeRia.Properties.Resources.ant_64;
            this.pictureBox1.Location = new System.Drawing.Point(635, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(67, 72);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // btnInstall
            // 
            this.btnInstall.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnInstall.Image = global::DradeRia.Properties.Resources.Download_box;
            this.btnInstall.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnInstall.Location = new System.Drawing.Point(12, 124);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new System.Drawing.Size(396, 103);
            this.btnInstall.TabIndex = 2;
            this.btnInstall.Text = "Schriftart herunterladen und installieren";
            this.btnInstall.UseVisualStyleBackColor = true;
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Image = global::DradeRia.Properties.Resources.Error_48;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(459, 124);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(243, 103);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FontsDownloadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(714, 248);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnInstall);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FontsDownloadForm";
            this.Text = "FontsDownloadForm";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
