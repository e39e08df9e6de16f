// Stand-in for the MapPoint web service, which can't be reached here: it asks for credentials,
// finds places in the TerraService stand-in's table and draws a plain map with a marker at its
// centre. No real map rendering.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using CityView.net.terraservice;

namespace CityView.net.mappoint
{
	public class DataSource
	{
		public string Name;
		public string Description;
	}

	public class Location
	{
		public string Name;
		public double Latitude;
		public double Longitude;
	}

	public class MapPointService
	{
		/// <summary>
		/// Only these two data sources are served; the real MapPoint Web Service offers more, such
		/// as MapPoint.World.
		/// </summary>
		private static readonly string[] s_names = { "MapPoint.NA", "MapPoint.EU" };
		private static readonly string[] s_descriptions = { "North America", "Europe" };

		public ICredentials Credentials;

		private void SignIn(string dataSourceName)
		{
			NetworkCredential credential = Credentials as NetworkCredential;
			if (credential == null || credential.UserName == "" || credential.Password == "")
				throw new WebException("The request failed with HTTP status 401: Unauthorized.");
			if (dataSourceName != null && Array.IndexOf(s_names, dataSourceName) < 0)
				throw new ArgumentException("Data source not served: " + dataSourceName);
		}

		public DataSource[] GetDataSourceInfo()
		{
			SignIn(null);
			DataSource[] sources = new DataSource[s_names.Length];
			for (int i = 0; i < sources.Length; i++)
			{
				sources[i] = new DataSource();
				sources[i].Name = s_names[i];
				sources[i].Description = s_descriptions[i];
			}
			return sources;
		}

		// place is "city, state, country".
		public Location Find(string dataSourceName, string place)
		{
			SignIn(dataSourceName);
			string[] parts = place.Split(',');
			if (parts.Length != 3)
				throw new ArgumentException("Place not found: " + place);
			Place p = new Place();
			p.City = parts[0].Trim();
			p.State = parts[1].Trim();
			p.Country = parts[2].Trim();
			LonLatPt pt = Places.Find(p);
			Location location = new Location();
			location.Name = p.ToString();
			location.Latitude = pt.Lat;
			location.Longitude = pt.Lon;
			return location;
		}

		public byte[] GetMap(string dataSourceName, Location center, double metersPerPixel, int width, int height)
		{
			SignIn(dataSourceName);
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.Beige);
					graphics.FillEllipse(Brushes.Red, width / 2 - 5, height / 2 - 5, 10, 10);
					graphics.DrawString(String.Format("{0}\n1 pixel = {1} m", center.Name, metersPerPixel), SystemFonts.DefaultFont, Brushes.Black, 5, 5);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					bitmap.Save(stream, ImageFormat.Png);
					return stream.ToArray();
				}
			}
		}
	}
}
