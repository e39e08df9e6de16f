/*
 * Map source for the MapPoint service. It signs in with the user name and password from Settings
 * and finds the place's latitude and longitude, which it reports. It then asks for one map of the
 * whole requested size and draws it at the origin.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Net;
using CityView.net.mappoint;

namespace CityView
{
	internal class CMapPoint : CCityView
	{
		private MapPointService m_mp = new MapPointService();

		public CMapPoint(Control control) : base (control)
		{
			m_mp.Credentials = new NetworkCredential(Settings.Default.UserName, Settings.Default.Password);
		}

		/// <summary>
		/// Both stored settings must be non-empty; one filled field is not enough.
		/// </summary>
		public static bool Validate()
		{
			return !String.IsNullOrEmpty(Settings.Default.UserName) && !String.IsNullOrEmpty(Settings.Default.Password);
		}

		public override string ToString()
		{
			return "MapPoint";
		}

		public override DataSourceName[] DsNames
		{
			get 
			{
				// Each read of this property calls the service again.
				DataSource[] dataSources = m_mp.GetDataSourceInfo();
				DataSourceName[] ds = new DataSourceName[dataSources.Length];
				for (int i = 0; i < dataSources.Length; i++)
					ds[i] = new DataSourceName(dataSources[i].Name, dataSources[i].Description);
				return ds;
			}
		}

		protected override void OnGetTiledImage()
		{
			Location location = m_mp.Find(m_dsName, String.Format("{0}, {1}, {2}", m_city, m_state, m_country));
			CallOutputTextEvent(String.Format("Breite={0:f2}°, Länge={1:f2}°", location.Latitude, location.Longitude));
			// "8m" is 8 meters per pixel.
			double metersPerPixel = Double.Parse(m_scale.TrimEnd('m'), CultureInfo.InvariantCulture);
			// The returned bytes are decoded as an image, which is disposed only after the
			// synchronous draw event has returned.
			using (Stream stream = new MemoryStream(m_mp.GetMap(m_dsName, location, metersPerPixel, m_cx, m_cy))) 
			{
				using (Image image = Image.FromStream(stream)) 
				{
					CallDrawImageEvent(image, 0, 0);
				}
			}
		}
	}
}
