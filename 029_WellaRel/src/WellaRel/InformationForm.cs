/*
 * Shows a dialog saying the licensed-user limit has been reached. WillExpireLabel is public, so a
 * caller can change the message. Close returns DialogResult.OK and is both the accept and the
 * cancel button. Clicking the link label opens an account page in the default browser.
 */
#pragma warning disable 1591

namespace WellaRel
{
	using System.Drawing ;
	using System.ComponentModel ;
	using System.Windows.Forms ;

	public class InformationForm : Form
	{
		private System.Windows.Forms.Button CloseButoon;
		public System.Windows.Forms.Label WillExpireLabel;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox PelterelLogo;
		private System.Windows.Forms.Label ToContinueLabel;
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Label SubscriptionLabel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		public InformationForm()
		{
			InitializeComponent();
		}
		private void linkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Passing a URL to Process.Start hands it to the shell, which opens the default
			// browser.
			System.Diagnostics.Process.Start("https://account.vendor.example/next/");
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InformationForm));
			this.CloseButoon = new System.Windows.Forms.Button();
			this.WillExpireLabel = new System.Windows.Forms.Label();
			this.PelterelLogo = new System.Windows.Forms.PictureBox();
			this.ToContinueLabel = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.SubscriptionLabel = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.PelterelLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// CloseButoon
			// 
			this.CloseButoon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.CloseButoon.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.CloseButoon.Location = new System.Drawing.Point(174, 265);
			this.CloseButoon.Name = "CloseButoon";
			this.CloseButoon.Size = new System.Drawing.Size(75, 23);
			this.CloseButoon.TabIndex = 1;
			this.CloseButoon.Text = "&Close";
			// 
			// WillExpireLabel
			// 
			this.WillExpireLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.WillExpireLabel.ForeColor = System.Drawing.Color.Maroon;
			this.WillExpireLabel.Location = new System.Drawing.Point(2, 74);
			this.WillExpireLabel.Name = "WillExpireLabel";
			this.WillExpireLabel.Size = new System.Drawing.Size(418, 62);
			this.WillExpireLabel.TabIndex = 2;
			this.WillExpireLabel.Text = "The maximum number of licensed users has been reached!";
			this.WillExpireLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// PelterelLogo
			// 
			this.PelterelLogo.Image = ((System.Drawing.Image)(resources.GetObject("PelterelLogo.Image")));
			this.PelterelLogo.Location = new System.Drawing.Point(43, 3);
			this.PelterelLogo.Name = "PelterelLogo";
			this.PelterelLogo.Size = new System.Drawing.Size(336, 56);
			this.PelterelLogo.TabIndex = 13;
			this.PelterelLogo.TabStop = false;
			// 
			// ToContinueLabel
			// 
			this.ToContinueLabel.Location = new System.Drawing.Point(6, 174);
			this.ToContinueLabel.Name = "ToContinueLabel";
			this.ToContinueLabel.Size = new System.Drawing.Size(414, 17);
			this.ToContinueLabel.TabIndex = 14;
			this.ToContinueLabel.Text = "To add licenses, please sign in to your";
			this.ToContinueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// linkLabel
			// 
			this.linkLabel.AutoSize = true;
			this.linkLabel.Location = new System.Drawing.Point(104, 196);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(90, 13);
			this.linkLabel.TabIndex = 15;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "RalriRa account";
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// SubscriptionLabel
			// 
			this.SubscriptionLabel.AutoSize = true;
			this.SubscriptionLabel.Location = new System.Drawing.Point(181, 196);
			this.SubscriptionLabel.Name = "SubscriptionLabel";
			this.SubscriptionLabel.Size = new System.Drawing.Size(152, 13);
			this.SubscriptionLabel.TabIndex = 16;
			this.SubscriptionLabel.Text = "and upgrade your subscription.";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(33, 234);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(349, 13);
			this.label5.TabIndex = 17;
			this.label5.Text = "Have a question or need help? Send us an email to billing@vendor.example.";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(5, 154);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(414, 17);
			this.label1.TabIndex = 18;
			this.label1.Text = "In order to log in, one user must log out or you may purchase additional licenses" +
    ".";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// InformationForm
			// 
			this.AcceptButton = this.CloseButoon;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CloseButoon;
			this.ClientSize = new System.Drawing.Size(424, 302);
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.SubscriptionLabel);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.ToContinueLabel);
			this.Controls.Add(this.PelterelLogo);
			this.Controls.Add(this.WillExpireLabel);
			this.Controls.Add(this.CloseButoon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "InformationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Universal Office";
			((System.ComponentModel.ISupportInitialize)(this.PelterelLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}

#pragma warning restore 1591
