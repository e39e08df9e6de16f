using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CityView
{
	public class frmAboutBox : Form
	{
		private Label labelProductName;
		private Label labelVersion;
		private Label labelCopyright;
		private Button btnOK;

		public frmAboutBox()
		{
			InitializeComponent();
			Assembly assembly = Assembly.GetExecutingAssembly();
			labelProductName.Text = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
			labelVersion.Text = "Version " + assembly.GetName().Version;
			labelCopyright.Text = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))).Copyright;
			Text = "About " + labelProductName.Text;
		}

		private void InitializeComponent()
		{
			this.labelProductName = new Label();
			this.labelVersion = new Label();
			this.labelCopyright = new Label();
			this.btnOK = new Button();
			this.SuspendLayout();
			// 
			// labelProductName
			// 
			this.labelProductName.AutoSize = true;
			this.labelProductName.Location = new Point(12, 12);
			this.labelProductName.Name = "labelProductName";
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new Point(12, 35);
			this.labelVersion.Name = "labelVersion";
			// 
			// labelCopyright
			// 
			this.labelCopyright.AutoSize = true;
			this.labelCopyright.Location = new Point(12, 58);
			this.labelCopyright.Name = "labelCopyright";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(185, 85);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			// 
			// frmAboutBox
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new Size(272, 120);
			this.Controls.Add(this.labelProductName);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
