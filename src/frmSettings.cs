/*
 * Dialog that edits the stored user name and password. OK writes both back and saves them, while
 * Cancel leaves the stored values untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CityView
{
	public class frmSettings : Form
	{
		private Label label1;
		private TextBox tbUserName;
		private Label label2;
		private TextBox tbPassword;
		private Button btnOK;
		private Button btnCancel;

		public frmSettings()
		{
			InitializeComponent();
			tbUserName.Text = Settings.Default.UserName;
			tbPassword.Text = Settings.Default.Password;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Settings.Default.UserName = tbUserName.Text;
			Settings.Default.Password = tbPassword.Text;
			// Save persists the values for later runs; Settings.Default shows them at once.
			Settings.Default.Save();
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.tbUserName = new TextBox();
			this.label2 = new Label();
			this.tbPassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Text = "MapPoint &user name:";
			// 
			// tbUserName
			// 
			this.tbUserName.Location = new Point(140, 12);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new Size(150, 20);
			this.tbUserName.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(12, 41);
			this.label2.Name = "label2";
			this.label2.TabIndex = 2;
			this.label2.Text = "&Password:";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new Point(140, 38);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new Size(150, 20);
			this.tbPassword.TabIndex = 3;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(134, 70);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(215, 70);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// frmSettings
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(302, 105);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbUserName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
