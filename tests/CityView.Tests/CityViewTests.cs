/*
 * xUnit tests that drive the real window through reflection on its private fields and handlers.
 * They pump the message loop themselves, because sources report through Control.Invoke on the UI
 * thread. Settings.Default is shared and set per test, so parallel runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CityView.net.terraservice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CityView.Tests
{
	public class CityViewTests
	{
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Call(object o, string name)
		{
			// Calls a private (object, EventArgs) handler with a null sender and EventArgs.Empty.
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty });
		}

		private static void PumpUntil(Func<bool> done)
		{
			// Runs the message loop in 10 ms steps until the condition holds, so Control.Invoke
			// calls from worker threads can complete; fails after 30 seconds.
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// Starts the window as Program does and waits for the one-shot timer to select a service.
		private static frmCityView StartForm(string user, string password)
		{
			Settings.Default.UserName = user;
			Settings.Default.Password = password;
			frmCityView form = new frmCityView();
			form.Show();
			PumpUntil(() => Field<ComboBox>(form, "cbWebServices").SelectedIndex >= 0);
			return form;
		}

		private static string ShowImage(frmCityView form, string city, string state)
		{
			Field<TextBox>(form, "tbCity").Text = city;
			Field<TextBox>(form, "tbState").Text = state;
			Call(form, "btnShowImage_Click");
			// Waits for the show button to be enabled again, which these tests take as the end of
			// the run.
			PumpUntil(() => Field<Button>(form, "btnShowImage").Enabled);
			return Field<TextBox>(form, "tbOutput").Text;
		}

		// Runs a view's fetch and returns its events in order.
		private static List<string> Run(CCityView view, string scale, string dsName)
		{
			List<string> events = new List<string>();
			// Handlers run on this thread through Control.Invoke, so the list needs no lock.
			view.OutputMessageEvent += (text, caption) => events.Add(caption + ": " + text);
			view.FinishEvent += () => events.Add("finish");
			// Nowhere is not in the place table, so each source's lookup throws and the events are
			// one message, then finish.
			view.Start("Nowhere", "CA", "USA", scale, 100, 100, dsName);
			PumpUntil(() => events.Contains("finish"));
			return events;
		}

		/// <summary>
		/// With empty credentials MapPoint fails Validate, so TerraService is the only service
		/// listed and its America data source is preselected.
		/// </summary>
		[Fact]
		public void StartListsTerraServiceAloneWithItsDataSource()
		{
			using (frmCityView form = StartForm("", ""))
			{
				ComboBox services = Field<ComboBox>(form, "cbWebServices");
				Assert.Single(services.Items);
				Assert.Equal("TerraService", services.SelectedItem.ToString());
				Assert.Equal("America", Field<ComboBox>(form, "cbDataSource").SelectedItem.ToString());
			}
		}

		[Fact]
		public void ShowImageWithTerraServiceDrawsTheTilesFromTheNorthwestOffset()
		{
			using (frmCityView form = StartForm("", ""))
			{
				List<Point> drawn = new List<Point>();
				// This recorder is added beside the form's own handler and captures each tile's
				// draw position in order.
				Field<ICityView>(form, "m_iCityView").DrawImageEvent += (image, x, y) => drawn.Add(new Point(x, y));
				PictureBox pictureBox = Field<PictureBox>(form, "pictureBox");
				string log = ShowImage(form, "San Francisco", "CA");

				LonLatPt pt = new TerraService().ConvertPlaceToLonLatPt(new Place { City = "San Francisco", State = "CA", Country = "USA" });
				// Recomputes the bounding box the form should request, using the picture box's
				// size and the 8 m scale.
				AreaBoundingBox box = new TerraService().GetAreaFromPt(pt, Theme.Photo, Scale.Scale8m, pictureBox.Width, pictureBox.Height);
				// The first tile is drawn at minus the northwest offset, so the area's corner
				// lands on the canvas origin.
				Assert.Equal(new Point(-box.NorthWest.Offset.XOffset, -box.NorthWest.Offset.YOffset), drawn[0]);
				int columns = box.NorthEast.TileMeta.Id.X - box.NorthWest.TileMeta.Id.X + 1;
				int rows = box.NorthWest.TileMeta.Id.Y - box.SouthWest.TileMeta.Id.Y + 1;
				Assert.Equal(columns * rows, drawn.Count);
				// When tiles are drawn column by column, index rows + 1 is the second tile of the
				// second column; with rows = 3 that is drawn[4], 200 px right of and below the
				// first.
				Assert.Equal(new Point(drawn[0].X + 200, drawn[0].Y + 200), drawn[rows + 1]);
				Assert.Contains(String.Format("Breite={0:f2}°, Länge={1:f2}°", 37.77, -122.42), log);
				Assert.Contains("NearestPlace=San Francisco, CA, USA", log);
				Bitmap canvas = (Bitmap)pictureBox.Image;
				Assert.NotEqual(Color.Black.ToArgb(), canvas.GetPixel(canvas.Width - 1, canvas.Height - 1).ToArgb());

				// A window shrunk until the picture box has no height: no canvas, a message, and the button works again.
				form.ClientSize = new Size(form.ClientSize.Width, 150);
				Assert.Equal(0, pictureBox.Height);
				// Answer closes the message box titled ShowImage, which the handler opens and
				// waits on.
				Answer(form, "btnShowImage_Click", "ShowImage", open => open.Close());
				Assert.True(Field<Button>(form, "btnShowImage").Enabled);
			}
		}

		[Fact]
		public void TerraServiceReportsAnUnknownPlaceAndRefusesAnUnknownScale()
		{
			using (frmCityView form = StartForm("", ""))
			{
				Assert.Equal(new[] { "TerraService: Place not found: Nowhere, CA, USA", "finish" }, Run(new CTerraService(form), "8m", "America"));

				bool finished = false;
				CTerraService view = new CTerraService(form);
				view.FinishEvent += () => finished = true;
				// "3m" is not a Scale value, so Start is expected to throw on the calling thread
				// and FinishEvent never to be raised.
				Assert.Throws<ArgumentException>(() => view.Start("San Francisco", "CA", "USA", "3m", 100, 100, "America"));
				Thread.Sleep(200);
				Application.DoEvents();
				Assert.False(finished);
			}
		}

		// Calls the form's handler and answers the dialog with the given title that it opens.
		private static void Answer(frmCityView form, string handler, string title, Action<Form> answer)
		{
			// A WinForms timer still ticks inside the modal loop that the handler enters, so it
			// can find the dialog by its title and answer it; Call returns once the dialog closes.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					if (open.Text == title)
					{
						timer.Stop();
						answer(open);
						break;
					}
				}
			};
			timer.Start();
			Call(form, handler);
			timer.Dispose();
		}

		private static void AnswerSettings(frmCityView form, string user, string password)
		{
			Answer(form, "settingsToolStripMenuItem_Click", "Settings", open =>
			{
				Field<TextBox>(open, "tbUserName").Text = user;
				Field<TextBox>(open, "tbPassword").Text = password;
				Field<Button>(open, "btnOK").PerformClick();
			});
		}

		[Fact]
		public void SettingsAddMapPointOnceWhenBothFieldsAreFilledAndKeepThem()
		{
			try
			{
				using (frmCityView form = StartForm("", ""))
				{
					ComboBox services = Field<ComboBox>(form, "cbWebServices");
					// An empty password fails Validate, so MapPoint is not added.
					AnswerSettings(form, "user", "");
					Assert.Single(services.Items);
					AnswerSettings(form, "user", "secret");
					// A second save with both fields filled must not add MapPoint twice.
					AnswerSettings(form, "user", "secret");
					Assert.Equal(new[] { "MapPoint", "TerraService" }, services.Items.Cast<object>().Select(item => item.ToString()));
					// A fresh Settings instance reads from the store, which shows that Save
					// persisted the password.
					Assert.Equal("secret", new Settings().Password);
				}
			}
			finally
			{
				// Reset restores the empty defaults, so later tests start without credentials.
				Settings.Default.Reset();
			}
		}

		[Fact]
		public void ShowImageWithMapPointDrawsTheMapCentredOnThePlace()
		{
			using (frmCityView form = StartForm("user", "secret"))
			{
				ComboBox services = Field<ComboBox>(form, "cbWebServices");
				services.SelectedIndex = services.FindStringExact("MapPoint");
				Assert.Equal("MapPoint.NA", Field<ComboBox>(form, "cbDataSource").SelectedItem.ToString());
				string log = ShowImage(form, "Chicago", "IL");
				Assert.Contains("MapPoint.NA:" + Environment.NewLine + "North America", log);
				Assert.Contains(String.Format("Breite={0:f2}°, Länge={1:f2}°", 41.88, -87.63), log);
				Bitmap canvas = (Bitmap)Field<PictureBox>(form, "pictureBox").Image;
				// The map's centre pixel lies inside the red marker drawn at the middle of the
				// image.
				Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(canvas.Width / 2, canvas.Height / 2).ToArgb());
				Assert.NotEqual(Color.Black.ToArgb(), canvas.GetPixel(canvas.Width - 1, canvas.Height - 1).ToArgb());
			}
		}

		[Fact]
		public void MapPointNeedsBothUserNameAndPasswordAndReportsAnUnknownPlace()
		{
			using (frmCityView form = StartForm("", "secret"))
			{
				Assert.False(CMapPoint.Validate());
				Settings.Default.UserName = "user";
				Assert.True(CMapPoint.Validate());
				Settings.Default.Password = "";
				Assert.False(CMapPoint.Validate());
				Settings.Default.Password = "secret";
				// The password is set again so that the MapPoint run gets past sign-in to the
				// place lookup.
				Assert.Equal(new[] { "MapPoint: Place not found: Nowhere, CA, USA", "finish" }, Run(new CMapPoint(form), "8m", "MapPoint.NA"));
			}
		}

		[Fact]
		public void AboutBoxShowsTheVersionAndReadMeLiesBesideTheProgram()
		{
			Assembly program = typeof(frmCityView).Assembly;
			using (frmAboutBox about = new frmAboutBox())
			{
				Assert.Contains(program.GetName().Version.ToString(), Field<Label>(about, "labelVersion").Text);
			}
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(new Uri(program.CodeBase).LocalPath), "ReadMe.htm")));
		}
	}
}
