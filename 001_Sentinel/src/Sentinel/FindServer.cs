/*
 * Shows a single dialog when the client could not reach the server on its own, reusing one static
 * instance under a lock. show places the dialog at the bottom-right of the screen and fills in the
 * message labels. Depending on status, it also shows or hides the field for entering a Ydernummer.
 * Search passes any entered number to client.FindLocalServer and then closes the dialog. Closing
 * clears the static instance, so the next show builds a new form, and Cancel hands shutdown to the
 * client.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sentinel  {
    /// <summary>
    /// Summary description for FindServer.
    /// </summary>
    public class FindServer : System.Windows.Forms.Form {
        /// <summary>
        /// The form currently on screen, or null after it closes; every read and write is done
        /// while holding synchRoot.
        /// </summary>
        private static FindServer singleton = null;
        private static object synchRoot = new Object();

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private Client client;
        /// <summary>
        /// -1 means the Ydernummer field is hidden and 1 means it is shown; SearchButton_Click
        /// reads only the value 1.
        /// </summary>
        private int status;
        private System.Windows.Forms.Panel FindServerPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Button SearchButton;
        private System.Windows.Forms.Label ErrorMessageLabel;
        private System.Windows.Forms.Panel InfoPanel;
        private System.Windows.Forms.TextBox YdernrTextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label InfoMessageLabel;

        public static void show(int status, string errorMessage, string infoMessage, Client client) {
            lock (synchRoot) {
                if (singleton == null)
                    singleton = new FindServer();

                singleton.status = status;
                singleton.client = client;
                singleton.WindowState = FormWindowState.Normal;

                // Keeps a 20-pixel margin from the working area's edge. Example: if Right is 1920
                // and Width is 290, Left becomes 1610.
                singleton.Left = Screen.FromControl(singleton).WorkingArea.Right - 20 - singleton.Width;
                singleton.Top = Screen.FromControl(singleton).WorkingArea.Bottom - 20 - singleton.Height;

                // force window to be on top
                singleton.TopMost = true;
                singleton.WindowState = FormWindowState.Normal;
                singleton.Visible = true;
                singleton.Activate();

                singleton.WindowState = FormWindowState.Normal;
                singleton.TopMost = false;

                // For any status other than -1 or 1, the labels and InfoPanel keep whatever a
                // previous call set.
                switch (singleton.status) {
                    case -1:
                        singleton.ErrorMessageLabel.Text = errorMessage;
                        singleton.InfoMessageLabel.Text = infoMessage;
                        singleton.InfoPanel.Visible = false;//actually, GUI of FindServer refers to situation when search failed
                        break;
                    case 1:
                        singleton.ErrorMessageLabel.Text = errorMessage;
                        singleton.InfoMessageLabel.Text = infoMessage;
                        singleton.InfoPanel.Visible = true;
                        break;
                }
            }
        }


        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) 
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Private, so show is the only way to create the form.
        /// </summary>
        private FindServer() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindServer));
            this.FindServerPanel = new System.Windows.Forms.Panel();
            this.InfoPanel = new System.Windows.Forms.Panel();
            this.YdernrTextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.ErrorMessageLabel = new System.Windows.Forms.Label();
            this.CancelButton = new System.Windows.Forms.Button();
            this.SearchButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.InfoMessageLabel = new System.Windows.Forms.Label();
            this.FindServerPanel.SuspendLayout();
            this.InfoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // FindServerPanel
            // 
            this.FindServerPanel.Controls.Add(this.InfoMessageLabel);
            this.FindServerPanel.Controls.Add(this.InfoPanel);
            this.FindServerPanel.Controls.Add(this.ErrorMessageLabel);
            this.FindServerPanel.Controls.Add(this.CancelButton);
            this.FindServerPanel.Controls.Add(this.SearchButton);
            this.FindServerPanel.Controls.Add(this.label3);
            this.FindServerPanel.Controls.Add(this.label1);
            this.FindServerPanel.Location = new System.Drawing.Point(0, 0);
            this.FindServerPanel.Name = "FindServerPanel";
            this.FindServerPanel.Size = new System.Drawing.Size(274, 251);
            this.FindServerPanel.TabIndex = 0;
            // 
            // InfoPanel
            // 
            this.InfoPanel.Controls.Add(this.YdernrTextBox);
            this.InfoPanel.Controls.Add(this.label7);
            this.InfoPanel.Location = new System.Drawing.Point(18, 152);
            this.InfoPanel.Name = "InfoPanel";
            this.InfoPanel.Size = new System.Drawing.Size(243, 37);
            this.InfoPanel.TabIndex = 11;
            // 
            // YdernrTextBox
            // 
            this.YdernrTextBox.Location = new System.Drawing.Point(92, 8);
            this.YdernrTextBox.Name = "YdernrTextBox";
            this.YdernrTextBox.Size = new System.Drawing.Size(74, 20);
            this.YdernrTextBox.TabIndex = 12;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(0, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(160, 23);
            this.label7.TabIndex = 11;
            this.label7.Text = "Ydernummer";
            // 
            // ErrorMessageLabel
            // 
            this.ErrorMessageLabel.Location = new System.Drawing.Point(15, 68);
            this.ErrorMessageLabel.Name = "ErrorMessageLabel";
            this.ErrorMessageLabel.Size = new System.Drawing.Size(244, 33);
            this.ErrorMessageLabel.TabIndex = 10;
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(159, 205);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(75, 23);
            this.CancelButton.TabIndex = 7;
            this.CancelButton.Text = "Afbryd";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // SearchButton
            // 
            this.SearchButton.Location = new System.Drawing.Point(44, 205);
            this.SearchButton.Name = "SearchButton";
            this.SearchButton.Size = new System.Drawing.Size(75, 23);
            this.SearchButton.TabIndex = 6;
            this.SearchButton.Text = "Søg";
            this.SearchButton.UseVisualStyleBackColor = true;
            this.SearchButton.Click += new System.EventHandler(this.SearchButton_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(274, 24);
            this.label3.TabIndex = 4;
            this.label3.Text = "Etabler forbindelse til Server";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(249, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "Klient har ikke automatisk kunnet etablere forbindelse til Server:";
            // 
            // InfoMessageLabel
            // 
            this.InfoMessageLabel.Location = new System.Drawing.Point(15, 114);
            this.InfoMessageLabel.Name = "InfoMessageLabel";
            this.InfoMessageLabel.Size = new System.Drawing.Size(244, 35);
            this.InfoMessageLabel.TabIndex = 12;
            // 
            // FindServer
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(273, 250);
            this.Controls.Add(this.FindServerPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindServer";
            this.Text = "Klient søger efter Server";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FindServer_Closing);
            this.FindServerPanel.ResumeLayout(false);
            this.InfoPanel.ResumeLayout(false);
            this.InfoPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// After this runs, the next show creates a new form instead of reusing one that is being
        /// closed.
        /// </summary>
        private void FindServer_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            lock (synchRoot) {
                singleton = null;
            }
        }

        private void SearchButton_Click(object sender, EventArgs e) {
            string ydernr = null;
            lock (synchRoot) {
                // The typed number is sent only in mode 1 and only when it is not empty; otherwise
                // FindLocalServer receives null.
                if (singleton.status == 1)
                    if(YdernrTextBox.Text.Length>0)
                        ydernr = YdernrTextBox.Text;

                singleton.client.FindLocalServer(ydernr);
            }
            // Close raises Closing, which takes synchRoot and sets singleton to null.
            this.Close();
        }

        private void CancelButton_Click(object sender, EventArgs e) {
            // Cancel ends the whole application, not just this dialog, the way the tray's Afslut does (a bare
            // Application.Exit is refused by the client's visible invoke form).
            client.gui_lukSentinel("", false);
        }
    }
}
