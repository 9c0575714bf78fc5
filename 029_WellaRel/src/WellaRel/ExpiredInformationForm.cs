/*
 * Shows a fixed-size, always-on-top dialog warning that a subscription expires in some number of
 * days. The public labels let the caller set the day count and wording before showing it. Close
 * returns DialogResult.OK and is both the accept and the cancel button. Every key event is marked
 * handled at form level, and the link label opens an account page in the default browser.
 */
#pragma warning disable 1591

namespace WellaRel
{
	using System;
	using System.Drawing ;
	using System.ComponentModel ;
	using System.Windows.Forms ;



	public class ExpiredInformationForm : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		public System.Windows.Forms.Label ExpireLabel;
		private System.Windows.Forms.PictureBox PelterelLogo;
		public System.Windows.Forms.Button CloseButoon;
		public System.Windows.Forms.Label DaysNumberLabel;
		public System.Windows.Forms.Label DaysLabel;
		private System.Windows.Forms.Label SubscriptionLabel;
		private System.Windows.Forms.LinkLabel linkLabel;
		public ExpiredInformationForm()
		{
			InitializeComponent();
		}


		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://account.vendor.example/next/");
		}
		/// <summary>
		/// Wired to both KeyDown and KeyUp. KeyPreview is on, so the form sees these events before
		/// the focused control does.
		/// </summary>
		private void ExpiredInformationForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Overload with the same name for KeyPress, so typed characters are marked handled too.
		/// </summary>
		private void ExpiredInformationForm_KeyUp(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void ExpiredInformationForm_Load(object sender, EventArgs e)
		{
			// Runs after CenterScreen placement, so the dialog keeps its horizontal centring but
			// sits 100 pixels from the top.
			this.Top = 100;
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpiredInformationForm));
			this.CloseButoon = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.ExpireLabel = new System.Windows.Forms.Label();
			this.PelterelLogo = new System.Windows.Forms.PictureBox();
			this.DaysNumberLabel = new System.Windows.Forms.Label();
			this.DaysLabel = new System.Windows.Forms.Label();
			this.SubscriptionLabel = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.PelterelLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// CloseButoon
			// 
			this.CloseButoon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CloseButoon.AutoSize = true;
			this.CloseButoon.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.CloseButoon.Location = new System.Drawing.Point(169, 280);
			this.CloseButoon.Name = "CloseButoon";
			this.CloseButoon.Size = new System.Drawing.Size(75, 23);
			this.CloseButoon.TabIndex = 1;
			this.CloseButoon.Text = "&Close";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(31, 251);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(349, 13);
			this.label2.TabIndex = 34;
			this.label2.Text = "Have a question or need help? Send us an email to billing@vendor.example.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(75, 189);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(275, 13);
			this.label4.TabIndex = 31;
			this.label4.Text = "To continue using Universal Office, please sign in to your";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ExpireLabel
			// 
			this.ExpireLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.ExpireLabel.Location = new System.Drawing.Point(31, 64);
			this.ExpireLabel.Name = "ExpireLabel";
			this.ExpireLabel.Size = new System.Drawing.Size(354, 62);
			this.ExpireLabel.TabIndex = 27;
			this.ExpireLabel.Text = "Your license subscription will expire in";
			this.ExpireLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PelterelLogo
			// 
			this.PelterelLogo.Image = ((System.Drawing.Image)(resources.GetObject("PelterelLogo.Image")));
			this.PelterelLogo.Location = new System.Drawing.Point(41, 2);
			this.PelterelLogo.Name = "PelterelLogo";
			this.PelterelLogo.Size = new System.Drawing.Size(336, 56);
			this.PelterelLogo.TabIndex = 35;
			this.PelterelLogo.TabStop = false;
			// 
			// DaysNumberLabel
			// 
			this.DaysNumberLabel.AutoSize = true;
			this.DaysNumberLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.DaysNumberLabel.ForeColor = System.Drawing.Color.Maroon;
			this.DaysNumberLabel.Location = new System.Drawing.Point(182, 124);
			this.DaysNumberLabel.Name = "DaysNumberLabel";
			this.DaysNumberLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.DaysNumberLabel.Size = new System.Drawing.Size(49, 33);
			this.DaysNumberLabel.TabIndex = 28;
			this.DaysNumberLabel.Text = "99";
			this.DaysNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// DaysLabel
			// 
			this.DaysLabel.AutoSize = true;
			this.DaysLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
			this.DaysLabel.Location = new System.Drawing.Point(165, 152);
			this.DaysLabel.Name = "DaysLabel";
			this.DaysLabel.Size = new System.Drawing.Size(85, 29);
			this.DaysLabel.TabIndex = 29;
			this.DaysLabel.Text = "day(s)";
			this.DaysLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// SubscriptionLabel
			// 
			this.SubscriptionLabel.AutoSize = true;
			this.SubscriptionLabel.Location = new System.Drawing.Point(192, 212);
			this.SubscriptionLabel.Name = "SubscriptionLabel";
			this.SubscriptionLabel.Size = new System.Drawing.Size(142, 13);
			this.SubscriptionLabel.TabIndex = 37;
			this.SubscriptionLabel.Text = "and renew your subscription.";
			// 
			// linkLabel
			// 
			this.linkLabel.AutoSize = true;
			this.linkLabel.Location = new System.Drawing.Point(102, 212);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(90, 13);
			this.linkLabel.TabIndex = 36;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "RalriRa account";
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// ExpiredInformationForm
			// 
			this.AcceptButton = this.CloseButoon;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CloseButoon;
			this.ClientSize = new System.Drawing.Size(413, 313);
			this.ControlBox = false;
			this.Controls.Add(this.SubscriptionLabel);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.PelterelLogo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.DaysLabel);
			this.Controls.Add(this.DaysNumberLabel);
			this.Controls.Add(this.ExpireLabel);
			this.Controls.Add(this.CloseButoon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExpiredInformationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Universal Office";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ExpiredInformationForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ExpiredInformationForm_KeyUp);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ExpiredInformationForm_KeyUp);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ExpiredInformationForm_KeyUp);
			((System.ComponentModel.ISupportInitialize)(this.PelterelLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}

#pragma warning restore 1591
