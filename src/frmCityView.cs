/*
 * Builds a window where the user enters a location and scale, hands that to the selected ICityView
 * provider, and paints the tiles it returns into a blank bitmap in the picture box. OnLoad
 * registers the providers, and Settings can register one again later; each registration wires the
 * provider's four events to this form's handlers. A one-shot timer then selects the first
 * provider, which fills the data source list. Show Image disables its button until FinishEvent or
 * a thrown exception re-enables it, and closing is refused meanwhile.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace CityView
{
	public class frmCityView : Form
	{
		/// <summary>
		/// Set only by cbWebServices_SelectedIndexChanged; if still null when Show Image runs, the
		/// call to Start throws and the catch reports it.
		/// </summary>
		private ICityView m_iCityView;

		private IContainer components;
		private Label label1;
		private TextBox tbCity;
		private RadioButton radioButton1;
		private RadioButton radioButton4;
		private RadioButton radioButton16;
		private RadioButton radioButton2;
		private RadioButton radioButton8;
		private RadioButton radioButton32;
		private Button btnShowImage;
		private PictureBox pictureBox;
		private TextBox tbOutput;
		private ComboBox cbWebServices;
		private GroupBox gbScale;
		private GroupBox gbLocation;
		private TextBox tbState;
		private Label label2;
		private TextBox tbCountry;
		private Label label3;
		private ComboBox cbDataSource;
		private Timer timerLoad;
		private MenuStrip mainMenuStrip;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem readMeToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem extrasToolStripMenuItem;
		private ToolStripMenuItem settingsToolStripMenuItem;

		public frmCityView()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// CTerraService is always added; CMapPoint only when Validate returns true.
			AddCityView(new CTerraService(this));
			if (CMapPoint.Validate())
			{
				AddCityView(new CMapPoint(this));
			}
			cbWebServices.SelectedIndexChanged += new EventHandler(cbWebServices_SelectedIndexChanged);
			cbDataSource.SelectedIndexChanged += new EventHandler(cbDataSource_SelectedIndexChanged);
		}

		/// <summary>
		/// Removes any entry whose ToString matches before adding, so re-registering a provider
		/// after Settings leaves one list entry. The list is sorted, so position follows the name.
		/// </summary>
		private void AddCityView(ICityView icv)
		{
			foreach (object item in cbWebServices.Items)
			{
				if (item.ToString() == icv.ToString())
				{
					cbWebServices.Items.Remove(item);
					// Leaving the loop at once is required, because removing an item invalidates
					// the enumerator.
					break;
				}
			}
			icv.OutputTextEvent += new OutputTextDelegate(m_iCityView_OutputTextEvent);
			icv.DrawImageEvent += new DrawImageDelegate(m_iCityView_DrawImageEvent);
			icv.OutputMessageEvent += new OutputMessageDelegate(m_iCityView_OutputMessageEvent);
			icv.FinishEvent += new FinishDelegate(m_iCityView_FinishEvent);
			cbWebServices.Items.Add(icv);
		}

		private void timerLoad_Tick(object sender, EventArgs e)
		{
			// Disabled first so the selection happens on the first tick only; the sorted list
			// holds at least the CTerraService entry, and index 0 is the alphabetically first
			// name.
			timerLoad.Enabled = false;
			cbWebServices.SelectedIndex = 0;
		}

		private void cbDataSource_SelectedIndexChanged(object sender, EventArgs e)
		{
			Trace.WriteLine("cbDataSource_SelectedIndexChanged");
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null)
				return;
			DataSourceName dataSource = comboBox.SelectedItem as DataSourceName;
			if (dataSource == null)
				return;
			m_iCityView_OutputTextEvent(dataSource.Name + ":");
			m_iCityView_OutputTextEvent(dataSource.Description);
		}

		private void cbWebServices_SelectedIndexChanged(object sender, EventArgs e)
		{
			Trace.WriteLine("cbWebServices_SelectedIndexChanged");
			ComboBox comboBox = sender as ComboBox;
			if (comboBox == null)
				return;
			ICityView cityView = comboBox.SelectedItem as ICityView;
			if (cityView == null)
				return;
			// Switching providers clears and refills the data source list from the new provider's
			// DsNames.
			m_iCityView = cityView;
			cbDataSource.Items.Clear();
			cbDataSource.Text = string.Empty;
			Cursor.Current = Cursors.AppStarting;
			cbDataSource.Items.AddRange(cityView.DsNames);
			Cursor.Current = Cursors.Default;
			if (cbDataSource.Items.Count > 0)
			{
				// FindString matches a prefix, ignoring case; if no entry starts with
				// "MapPoint.NA", the first sorted entry is chosen.
				int index = cbDataSource.FindString("MapPoint.NA");
				if (index < 0)
					index = 0;
				cbDataSource.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Returns the checked button's text, "8m" by default from the designer; "64m" only if no
		/// button in gbScale is checked.
		/// </summary>
		private string GetScale()
		{
			foreach (Control control in gbScale.Controls)
			{
				RadioButton radioButton = control as RadioButton;
				if (radioButton != null && radioButton.Checked)
					return radioButton.Text;
			}
			return "64m";
		}

		private void btnShowImage_Click(object sender, EventArgs e)
		{
			Trace.WriteLine("btnShowImage_Click, " + btnShowImage.Enabled);
			// A disabled button marks a request in progress, so a second click does nothing.
			if (!btnShowImage.Enabled)
				return;
			try
			{
				btnShowImage.Enabled = false;
				pictureBox.Cursor = Cursors.WaitCursor;
				string city = tbCity.Text;
				string state = tbState.Text;
				string country = tbCountry.Text;
				string scale = GetScale();
				// A null selection gives an empty source name; any other item type throws
				// InvalidCastException, which the catch shows.
				DataSourceName dataSource = (DataSourceName)cbDataSource.SelectedItem;
				string dataSourceName = dataSource != null ? dataSource.Name : string.Empty;
				tbOutput.AppendText(string.Format("city={0}, state={1}, country={2}, scale={3}\r\n", city, state, country, scale));
				int width = pictureBox.Width;
				int height = pictureBox.Height;
				// The previous bitmap is disposed before being replaced; the new blank bitmap
				// matches the picture box size, so tile offsets are in its pixels.
				if (pictureBox.Image != null)
				{
					pictureBox.Image.Dispose();
					pictureBox.Image = null;
				}
				pictureBox.Image = new Bitmap(width, height, PixelFormat.Format32bppRgb);
				pictureBox.Invalidate();
				// If Start throws, FinishEvent is not raised, so the catch restores the button and cursor.
				m_iCityView.Start(city, state, country, scale, width, height, dataSourceName);
			}
			catch (Exception ex)
			{
				pictureBox.Cursor = Cursors.Default;
				btnShowImage.Enabled = true;
				MessageBox.Show(ex.Message, "ShowImage", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Ends a request by restoring the cursor and re-enabling Show Image, which also allows
		/// closing again.
		/// </summary>
		private void m_iCityView_FinishEvent()
		{
			Trace.WriteLine("m_iCityView_FinishEvent");
			pictureBox.Cursor = Cursors.Default;
			btnShowImage.Enabled = true;
		}

		private void m_iCityView_OutputMessageEvent(string text, string caption)
		{
			MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private void m_iCityView_DrawImageEvent(Image tile, int x, int y)
		{
			Trace.WriteLine(string.Format("m_iCityView_DrawImageEvent:  x={0}, y={1}", x, y));
			// Each tile is drawn at its own size at (x, y): a 200x200 tile at x=200, y=0 fills the
			// second column of a 600x400 bitmap.
			using (Graphics graphics = Graphics.FromImage(pictureBox.Image))
			{
				graphics.DrawImage(tile, x, y, tile.Width, tile.Height);
			}
			pictureBox.Invalidate();
		}

		private void m_iCityView_OutputTextEvent(string txt)
		{
			Trace.WriteLine("m_iCityView_OutputTextEvent: " + txt);
			tbOutput.AppendText(txt + Environment.NewLine);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Cancels only when nothing else already cancelled and a request is still running.
			if (!e.Cancel && !btnShowImage.Enabled)
			{
				e.Cancel = true;
				MessageBox.Show("Please wait until finish or time out.", "OnClosing", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			frmAboutBox aboutBox = new frmAboutBox();
			aboutBox.ShowDialog();
			aboutBox.Dispose();
		}

		private void readMeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string fileName = "ReadMe.htm";
			if (File.Exists(fileName))
			{
				// The relative name resolves against the current working directory and opens with
				// the file's associated program.
				Process.Start(fileName);
				return;
			}
			MessageBox.Show(fileName + " not found.", "ReadMe", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			frmSettings settings = new frmSettings();
			DialogResult result = settings.ShowDialog();
			settings.Dispose();
			// Only an OK result with valid settings registers CMapPoint; a provider is selected if
			// none was.
			if (result == DialogResult.OK && CMapPoint.Validate())
			{
				AddCityView(new CMapPoint(this));
				if (cbWebServices.SelectedIndex < 0)
					cbWebServices.SelectedIndex = 0;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets the defaults this code relies on: timerLoad enabled, radioButton8 checked, both
		/// combo boxes sorted, and Show Image as the accept button.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmCityView));
			this.label1 = new Label();
			this.tbCity = new TextBox();
			this.radioButton1 = new RadioButton();
			this.radioButton4 = new RadioButton();
			this.radioButton16 = new RadioButton();
			this.radioButton2 = new RadioButton();
			this.radioButton8 = new RadioButton();
			this.radioButton32 = new RadioButton();
			this.btnShowImage = new Button();
			this.pictureBox = new PictureBox();
			this.tbOutput = new TextBox();
			this.cbWebServices = new ComboBox();
			this.gbScale = new GroupBox();
			this.gbLocation = new GroupBox();
			this.tbCountry = new TextBox();
			this.label3 = new Label();
			this.tbState = new TextBox();
			this.label2 = new Label();
			this.cbDataSource = new ComboBox();
			this.timerLoad = new Timer(this.components);
			this.mainMenuStrip = new MenuStrip();
			this.extrasToolStripMenuItem = new ToolStripMenuItem();
			this.settingsToolStripMenuItem = new ToolStripMenuItem();
			this.helpToolStripMenuItem = new ToolStripMenuItem();
			this.readMeToolStripMenuItem = new ToolStripMenuItem();
			this.aboutToolStripMenuItem = new ToolStripMenuItem();
			((ISupportInitialize)this.pictureBox).BeginInit();
			this.gbScale.SuspendLayout();
			this.gbLocation.SuspendLayout();
			this.mainMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(9, 19);
			this.label1.Name = "label1";
			this.label1.Size = new Size(27, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "&City:";
			// 
			// tbCity
			// 
			this.tbCity.Location = new Point(71, 16);
			this.tbCity.Name = "tbCity";
			this.tbCity.Size = new Size(100, 20);
			this.tbCity.TabIndex = 3;
			this.tbCity.Text = "San Francisco";
			// 
			// radioButton1
			// 
			this.radioButton1.AutoSize = true;
			this.radioButton1.Location = new Point(15, 20);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new Size(39, 17);
			this.radioButton1.TabIndex = 9;
			this.radioButton1.Text = "1m";
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// radioButton4
			// 
			this.radioButton4.AutoSize = true;
			this.radioButton4.Location = new Point(15, 43);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new Size(39, 17);
			this.radioButton4.TabIndex = 11;
			this.radioButton4.Text = "4m";
			this.radioButton4.UseVisualStyleBackColor = true;
			// 
			// radioButton16
			// 
			this.radioButton16.AutoSize = true;
			this.radioButton16.Location = new Point(15, 66);
			this.radioButton16.Name = "radioButton16";
			this.radioButton16.Size = new Size(45, 17);
			this.radioButton16.TabIndex = 13;
			this.radioButton16.Text = "16m";
			this.radioButton16.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new Point(63, 22);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new Size(39, 17);
			this.radioButton2.TabIndex = 10;
			this.radioButton2.Text = "2m";
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// radioButton8
			// 
			this.radioButton8.AutoSize = true;
			this.radioButton8.Checked = true;
			this.radioButton8.Location = new Point(63, 43);
			this.radioButton8.Name = "radioButton8";
			this.radioButton8.Size = new Size(39, 17);
			this.radioButton8.TabIndex = 12;
			this.radioButton8.TabStop = true;
			this.radioButton8.Text = "8m";
			this.radioButton8.UseVisualStyleBackColor = true;
			// 
			// radioButton32
			// 
			this.radioButton32.AutoSize = true;
			this.radioButton32.Location = new Point(63, 66);
			this.radioButton32.Name = "radioButton32";
			this.radioButton32.Size = new Size(45, 17);
			this.radioButton32.TabIndex = 14;
			this.radioButton32.Text = "32m";
			this.radioButton32.UseVisualStyleBackColor = true;
			// 
			// btnShowImage
			// 
			this.btnShowImage.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnShowImage.Location = new Point(496, 97);
			this.btnShowImage.Name = "btnShowImage";
			this.btnShowImage.Size = new Size(120, 23);
			this.btnShowImage.TabIndex = 17;
			this.btnShowImage.Text = "Show &Image";
			this.btnShowImage.UseVisualStyleBackColor = true;
			this.btnShowImage.Click += new EventHandler(this.btnShowImage_Click);
			// 
			// pictureBox
			// 
			this.pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pictureBox.Location = new Point(16, 127);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new Size(600, 400);
			this.pictureBox.TabIndex = 10;
			this.pictureBox.TabStop = false;
			// 
			// tbOutput
			// 
			this.tbOutput.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbOutput.Location = new Point(15, 533);
			this.tbOutput.Multiline = true;
			this.tbOutput.Name = "tbOutput";
			this.tbOutput.ReadOnly = true;
			this.tbOutput.ScrollBars = ScrollBars.Vertical;
			this.tbOutput.Size = new Size(601, 96);
			this.tbOutput.TabIndex = 18;
			// 
			// cbWebServices
			// 
			this.cbWebServices.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cbWebServices.FormattingEnabled = true;
			this.cbWebServices.Location = new Point(496, 42);
			this.cbWebServices.Name = "cbWebServices";
			this.cbWebServices.Size = new Size(120, 21);
			this.cbWebServices.Sorted = true;
			this.cbWebServices.TabIndex = 15;
			// 
			// gbScale
			// 
			this.gbScale.Controls.Add(this.radioButton8);
			this.gbScale.Controls.Add(this.radioButton1);
			this.gbScale.Controls.Add(this.radioButton4);
			this.gbScale.Controls.Add(this.radioButton16);
			this.gbScale.Controls.Add(this.radioButton2);
			this.gbScale.Controls.Add(this.radioButton32);
			this.gbScale.Location = new Point(211, 34);
			this.gbScale.Name = "gbScale";
			this.gbScale.Size = new Size(115, 87);
			this.gbScale.TabIndex = 8;
			this.gbScale.TabStop = false;
			this.gbScale.Text = "Scale";
			// 
			// gbLocation
			// 
			this.gbLocation.Controls.Add(this.tbCountry);
			this.gbLocation.Controls.Add(this.label3);
			this.gbLocation.Controls.Add(this.tbState);
			this.gbLocation.Controls.Add(this.label2);
			this.gbLocation.Controls.Add(this.tbCity);
			this.gbLocation.Controls.Add(this.label1);
			this.gbLocation.Location = new Point(16, 34);
			this.gbLocation.Name = "gbLocation";
			this.gbLocation.Size = new Size(189, 87);
			this.gbLocation.TabIndex = 0;
			this.gbLocation.TabStop = false;
			this.gbLocation.Text = "Location";
			// 
			// tbCountry
			// 
			this.tbCountry.Location = new Point(71, 63);
			this.tbCountry.Name = "tbCountry";
			this.tbCountry.Size = new Size(100, 20);
			this.tbCountry.TabIndex = 7;
			this.tbCountry.Text = "USA";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(9, 66);
			this.label3.Name = "label3";
			this.label3.Size = new Size(46, 13);
			this.label3.TabIndex = 6;
			this.label3.Text = "Coun&try:";
			// 
			// tbState
			// 
			this.tbState.Location = new Point(71, 40);
			this.tbState.Name = "tbState";
			this.tbState.Size = new Size(100, 20);
			this.tbState.TabIndex = 5;
			this.tbState.Text = "CA";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(9, 43);
			this.label2.Name = "label2";
			this.label2.Size = new Size(35, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "&State:";
			// 
			// cbDataSource
			// 
			this.cbDataSource.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cbDataSource.FormattingEnabled = true;
			this.cbDataSource.Location = new Point(496, 69);
			this.cbDataSource.Name = "cbDataSource";
			this.cbDataSource.Size = new Size(120, 21);
			this.cbDataSource.Sorted = true;
			this.cbDataSource.TabIndex = 16;
			// 
			// timerLoad
			// 
			this.timerLoad.Enabled = true;
			this.timerLoad.Tick += new EventHandler(this.timerLoad_Tick);
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.Items.AddRange(new ToolStripItem[] {
				this.extrasToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.mainMenuStrip.Location = new Point(0, 0);
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Size = new Size(636, 24);
			this.mainMenuStrip.TabIndex = 19;
			this.mainMenuStrip.Text = "menuStrip1";
			// 
			// extrasToolStripMenuItem
			// 
			this.extrasToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.settingsToolStripMenuItem});
			this.extrasToolStripMenuItem.Name = "extrasToolStripMenuItem";
			this.extrasToolStripMenuItem.Size = new Size(50, 20);
			this.extrasToolStripMenuItem.Text = "E&xtras";
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new Size(124, 22);
			this.settingsToolStripMenuItem.Text = "&Settings";
			this.settingsToolStripMenuItem.Click += new EventHandler(this.settingsToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.readMeToolStripMenuItem,
				this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new Size(40, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// readMeToolStripMenuItem
			// 
			this.readMeToolStripMenuItem.Name = "readMeToolStripMenuItem";
			this.readMeToolStripMenuItem.Size = new Size(127, 22);
			this.readMeToolStripMenuItem.Text = "Read Me";
			this.readMeToolStripMenuItem.Click += new EventHandler(this.readMeToolStripMenuItem_Click);
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new Size(127, 22);
			this.aboutToolStripMenuItem.Text = "About";
			this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// frmCityView
			// 
			this.AcceptButton = this.btnShowImage;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(636, 641);
			this.Controls.Add(this.cbDataSource);
			this.Controls.Add(this.gbLocation);
			this.Controls.Add(this.gbScale);
			this.Controls.Add(this.cbWebServices);
			this.Controls.Add(this.tbOutput);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.btnShowImage);
			this.Controls.Add(this.mainMenuStrip);
			this.FormBorderStyle = FormBorderStyle.Fixed3D;
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.MainMenuStrip = this.mainMenuStrip;
			this.MaximizeBox = false;
			this.Name = "frmCityView";
			this.Text = "CityView";
			((ISupportInitialize)this.pictureBox).EndInit();
			this.gbScale.ResumeLayout(false);
			this.gbScale.PerformLayout();
			this.gbLocation.ResumeLayout(false);
			this.gbLocation.PerformLayout();
			this.mainMenuStrip.ResumeLayout(false);
			this.mainMenuStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
