/*
 * The dialog's labels come from the language info given to the constructor, and Localize runs
 * again whenever UpdateAvailable changes, so the send button reads either "Send" or
 * "InstallUpdate". Before the report is sent or shown, the typed e-mail and message are handed to
 * AdditionalInfosEntered subscribers. After that, the BugReportManager is asked either to send the
 * report (SendMessage) or to return its text (GetMessage).
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AbFlexTrans;

#endregion

namespace DradeRia {
    /// <summary>
    /// Dialog für Fehlerberichte: nimmt E-Mail-Adresse und Nachricht des Benutzers auf und sendet den Bericht.
    /// </summary>
    public class BugForm : Form {
        public delegate void DelAdditionalInfosEntered(string email, string message);

        /// <summary>
        /// Raised with the e-mail and message text right before each manager.SendMessage or
        /// manager.GetMessage call, so subscribers have the user's input first.
        /// </summary>
        public event DelAdditionalInfosEntered AdditionalInfosEntered;

        private LanguageInfo lang;
        private BugReportManager manager;
        /// <summary>
        /// Changed only through UpdateAvailable, whose setter relabels the send button at once.
        /// </summary>
        private bool updateAvailable;

        #region Designer

        private IContainer components;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Label lblHeadline;
        private Label lblDescription;
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblMessage;
        private TextBox txtMessage;
        private Label lblStatus;
        private Button btnSend;
        private Button btnDetails;
        private Button btnCancel;
        private TextBox txtDetails;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because Localize and the details flag write to
        /// controls it creates.
        /// </summary>
        public BugForm(LanguageInfo lang, BugReportManager manager, bool enableDetails) {
            InitializeComponent();

            this.lang = lang;
            this.manager = manager;
            btnDetails.Visible = enableDetails;
            Localize();
        }

        /// <summary>
        /// Mit verfügbarem Update bietet der Senden-Button das Update an.
        /// </summary>
        public bool UpdateAvailable {
            get { return updateAvailable; }
            set {
                updateAvailable = value;
                Localize();
            }
        }

        private string GetText(string key) {
            // Keys are prefixed, e.g. "Send" becomes "AbCore.DradeRia.Send"; with no language info
            // the bare key itself is shown.
            return lang != null ? lang.GetEntry("AbCore.DradeRia." + key) : key;
        }

        private void Localize() {
            try {
                Text = GetText("BugReport");
                lblHeadline.Text = GetText("ProblemOccured1");
                lblDescription.Text = GetText("BugDescription");
                lblEmail.Text = GetText("Email");
                lblMessage.Text = GetText("Message");
                btnSend.Text = updateAvailable ? GetText("InstallUpdate") : GetText("Send");
                btnDetails.Text = GetText("Details");
                btnCancel.Text = GetText("Cancel");
            } catch (Exception e) {
                // A failing lookup is only written to the console, and controls set before the
                // failure keep their new text.
                Console.WriteLine(e);
            }
        }

        private void EnterAdditionalInfos() {
            if (AdditionalInfosEntered != null) {
                AdditionalInfosEntered(txtEmail.Text, txtMessage.Text);
            }
        }

        private void btnSend_Click(object sender, EventArgs e) {
            EnterAdditionalInfos();
            // The manager returns whether sending worked; the dialog is checked afterwards because
            // SendMessage may hide it.
            bool sent = manager.SendMessage(this);
            //SendMessage blendet den Dialog aus, wenn statt des Berichts das Update läuft
            if (!Visible) {
                Close();
                return;
            }
            lblStatus.Text = sent ? GetText("SendSuccess") : GetText("SendFailed");
            // After a successful send the button stays disabled so the report is not sent twice;
            // after a failure it stays enabled for another try.
            btnSend.Enabled = !sent;
        }

        private void btnDetails_Click(object sender, EventArgs e) {
            EnterAdditionalInfos();
            // The report uses "\n" line breaks, which a multiline TextBox only shows as breaks
            // once they are turned into Environment.NewLine.
            txtDetails.Text = manager.GetMessage().Replace("\n", Environment.NewLine);
            txtDetails.Visible = true;
            // Grows the form to fit the details box plus a 12 px margin: top 334 plus height 200
            // gives Bottom 534, so the client height goes from 336 to 546.
            ClientSize = new Size(ClientSize.Width, txtDetails.Bottom + 12);
        }

        private void btnCancel_Click(object sender, EventArgs e) {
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
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblHeadline = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnDetails = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtDetails = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.lblDescription);
            this.panel1.Controls.Add(this.lblHeadline);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(514, 90);
            this.panel1.TabIndex = 0;
            // 
            // lblDescription
            // 
            this.lblDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Location = new System.Drawing.Point(84, 34);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(418, 50);
            this.lblDescription.TabIndex = 2;
            // 
            // lblHeadline
            // 
            this.lblHeadline.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeadline.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblHeadline.Location = new System.Drawing.Point(84, 7);
            this.lblHeadline.Name = "lblHeadline";
            this.lblHeadline.Size = new System.Drawing.Size(418, 24);
            this.lblHeadline.TabIndex = 1;
            this.lblHeadline.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::DradeRia.Properties.Resources.Error_48;
            this.pictureBox1.Location = new System.Drawing.Point(12, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblEmail
            // 
            this.lblEmail.Location = new System.Drawing.Point(12, 100);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(490, 18);
            this.lblEmail.TabIndex = 1;
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(12, 120);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(490, 20);
            this.txtEmail.TabIndex = 2;
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 150);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(490, 18);
            this.lblMessage.TabIndex = 3;
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(12, 170);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(490, 90);
            this.txtMessage.TabIndex = 4;
            // 
            // lblStatus
            // 
            this.lblStatus.ForeColor = System.Drawing.Color.SteelBlue;
            this.lblStatus.Location = new System.Drawing.Point(12, 268);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(490, 18);
            this.lblStatus.TabIndex = 5;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(12, 294);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(200, 30);
            this.btnSend.TabIndex = 6;
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // btnDetails
            // 
            this.btnDetails.Location = new System.Drawing.Point(218, 294);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(120, 30);
            this.btnDetails.TabIndex = 7;
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(382, 294);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(120, 30);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // txtDetails
            // 
            this.txtDetails.Location = new System.Drawing.Point(12, 334);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtDetails.Size = new System.Drawing.Size(490, 200);
            this.txtDetails.TabIndex = 9;
            this.txtDetails.Visible = false;
            // 
            // BugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 336);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BugForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BugForm";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
