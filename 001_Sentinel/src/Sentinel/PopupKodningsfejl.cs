/*
 * Shows one shared window that tells the user how to report a coding error in a saved popup by
 * e-mail to the database manager. show creates the shared instance if needed, stores ydernr and
 * initialer on it and brings it to the front. The mail button builds a mailto URI from those two
 * values, opens it through the shell and logs the request. Both buttons close the window and clear
 * the shared reference, so the next show builds a fresh form.
 */
using System;
using System.Windows.Forms;

namespace Sentinel
{
	/// <summary>
	/// Summary description for PopupKodningsfejl.
	/// </summary>
	public class PopupKodningsfejl: System.Windows.Forms.Form
	{
		/// <summary>
		/// Null until the first show or getInstance, and set back to null by
		/// cancelPopupKodningsfejl.
		/// </summary>
		private static PopupKodningsfejl singleton;
		private string ydernr;
		private string initialer;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button WriteMailButton;
		private System.Windows.Forms.Button Cancelbutton;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public static PopupKodningsfejl getInstance()
		{
			if (PopupKodningsfejl.singleton == null)
			{					// Kun hvis singleton-objektet er Null initialiseres det                    
				singleton = new PopupKodningsfejl();
			}
			return PopupKodningsfejl.singleton;			    		// Returner altid singlton pointeren  
		}

		public PopupKodningsfejl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Setting Visible shows the form modeless, so show returns at once; a second call while
		/// the window is open overwrites ydernr and initialer and reactivates the same window.
		/// </summary>
		public static void show(string ydernr, string initialer)
		{
			if (PopupKodningsfejl.singleton == null)
			{					// Kun hvis singleton-objektet er Null initialiseres det                    
				singleton = new PopupKodningsfejl();
			}

			// Gem ydernr og initialer
			PopupKodningsfejl.singleton.ydernr = ydernr;
			PopupKodningsfejl.singleton.initialer = initialer;

			PopupKodningsfejl.singleton.Visible = true;
        
			PopupKodningsfejl.singleton.Activate();		// Tag fokus
		}

		/// <summary>
		/// Only drops the reference and does not close the form, so both button handlers call Close
		/// first.
		/// </summary>
		public static void cancelPopupKodningsfejl()
		{
			// Slet referencen til singleton
			PopupKodningsfejl.singleton = null;

		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PopupKodningsfejl));
			this.panel1 = new System.Windows.Forms.Panel();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.Cancelbutton = new System.Windows.Forms.Button();
			this.WriteMailButton = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.textBox4);
			this.panel1.Controls.Add(this.textBox3);
			this.panel1.Controls.Add(this.textBox2);
			this.panel1.Controls.Add(this.Cancelbutton);
			this.panel1.Controls.Add(this.WriteMailButton);
			this.panel1.Controls.Add(this.textBox1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(448, 368);
			this.panel1.TabIndex = 0;
			// 
			// textBox3
			// 
			this.textBox3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox3.Location = new System.Drawing.Point(16, 128);
			this.textBox3.Multiline = true;
			this.textBox3.Name = "textBox3";
			this.textBox3.ReadOnly = true;
			this.textBox3.Size = new System.Drawing.Size(416, 176);
			this.textBox3.TabIndex = 4;
			this.textBox3.TabStop = false;
			this.textBox3.Text = "Dit navn også gerne dit login navn til lægesystemet og tidspunktet for hændelsen " +
				"og dit ydernummer, samt gerne fødselsdagen på den patient det vedrørte (Men ikke" +
				" det fulde personnummer) og endelig dit telefonnummer. Send mailen til adressen " +
				"som automatisk er kommet frem! Så ringer vi dig op og retter fejlen i databasen." +
				"\r\n \r\nDit Navn:\r\nDin login betegnelse:\r\nTidspunkt for hændelse:\r\nYdernummer:\r\nFødsel" +
				"sdag for patienten:\r\nDit Telefonnummer, gerne det direkte:\r\n \r\nPå forhånd tak!";
			// 
			// textBox2
			// 
			this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox2.Location = new System.Drawing.Point(16, 72);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.Size = new System.Drawing.Size(416, 32);
			this.textBox2.TabIndex = 3;
			this.textBox2.TabStop = false;
			this.textBox2.Text = "Bemærk!! Du kan ikke bruge mailen til tekniske supportproblemer. Her skal du henv" +
				"ende dig til dit systemhus.";
			// 
			// Cancelbutton
			// 
			this.Cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancelbutton.Location = new System.Drawing.Point(280, 328);
			this.Cancelbutton.Name = "Cancelbutton";
			this.Cancelbutton.TabIndex = 2;
			this.Cancelbutton.Text = "Cancel";
			this.Cancelbutton.Click += new System.EventHandler(this.Cancelbutton_Click);
			// 
			// WriteMailButton
			// 
			this.WriteMailButton.Location = new System.Drawing.Point(80, 328);
			this.WriteMailButton.Name = "WriteMailButton";
			this.WriteMailButton.TabIndex = 1;
			this.WriteMailButton.Text = "Skriv e-mail";
			this.WriteMailButton.Click += new System.EventHandler(this.WriteMailButton_Click);
			// 
			// textBox1
			// 
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.Location = new System.Drawing.Point(16, 24);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(416, 40);
			this.textBox1.TabIndex = 0;
			this.textBox1.TabStop = false;
			this.textBox1.Text = "Hvis du har lavet en fejl ved kodningen i din popup og først opdager fejlen efter " +
				"du har afsluttet og gemt popuppen, kan du sende en mail til Database manageren.";
			// 
			// textBox4
			// 
			this.textBox4.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox4.Location = new System.Drawing.Point(16, 112);
			this.textBox4.Name = "textBox4";
			this.textBox4.ReadOnly = true;
			this.textBox4.TabIndex = 5;
			this.textBox4.TabStop = false;
			this.textBox4.Text = "Skriv på e-mailen:";
			// 
			// PopupKodningsfejl
			// 
			this.AcceptButton = this.WriteMailButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.Cancelbutton;
            this.ClientSize = new System.Drawing.Size(448, 366);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupKodningsfejl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Popup Kodningsfejl";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void Cancelbutton_Click(object sender, System.EventArgs e)
		{
			PopupKodningsfejl.singleton.Close();
			PopupKodningsfejl.cancelPopupKodningsfejl();		
				}

		private void WriteMailButton_Click(object sender, System.EventArgs e)
		{
			string mailadresse = "mailto:support@helpdesk.example?subject=Vedr.Popup Kodningsfejl fra {0} med ydernr{1}";
			// Escaping stops spaces and symbols from breaking the URI: initialer "A B" becomes
			// "A%20B", and null becomes an empty string.
			mailadresse = String.Format(mailadresse, Uri.EscapeDataString(PopupKodningsfejl.singleton.initialer ?? ""), Uri.EscapeDataString(PopupKodningsfejl.singleton.ydernr ?? ""));


			try
			{
				System.Diagnostics.Process p = new System.Diagnostics.Process();;
				p.StartInfo.FileName = mailadresse;
				// Shell execution is what lets a mailto URI open in the registered mail handler
				// instead of being run as a program.
				p.StartInfo.UseShellExecute = true;
				p.StartInfo.RedirectStandardOutput =false;			// Traditionel property. Versus mere specifik for create no window.

				p.Start();

				dk.welvelio.Log.Logs.doTryLog(String.Format("Brugeren {0} med ydernr {1} anmoder om rettelse af Popup kodningsfejl via e-mail",
					PopupKodningsfejl.singleton.initialer, PopupKodningsfejl.singleton.ydernr), dk.welvelio.Log.LogSeverity.INFO);

			}
			catch (Exception exc)
			{
				dk.dalvilix.MessageBoxs.MessageBoxEx.Show(this, "Enten ingen eller fejl ved start af Mail-program !","Popup Kodningsfejl",MessageBoxButtons.OK , MessageBoxIcon.Warning);
                dk.welvelio.Log.Logs.doTryLog("WriteMailButtom: " + exc.Message, dk.welvelio.Log.LogSeverity.ERROR);
			}
			finally
			{
				// Runs after success or failure, so the window always closes and the next show
				// builds a new form.
				PopupKodningsfejl.singleton.Close();
				PopupKodningsfejl.cancelPopupKodningsfejl();										
			}
		}
	}
}
