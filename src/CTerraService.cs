/*
 * Draws a map around a city from a grid of TerraService photo tiles. Start converts the scale text
 * to the service's Scale enum, which OnGetTiledImage later uses. OnGetTiledImage geocodes the
 * city, gets the bounding box of a cx by cy area, and draws each tile in it. Tile bytes come
 * through a per-instance cache.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Drawing;
using CityView.net.terraservice;

namespace CityView
{
	internal class CTerraService : CCityView
	{
		private Scale m_sScale;
		private TerraService m_ts = new TerraService();
		/// <summary>
		/// Maps a key built from scale, scene, theme, X and Y to tile bytes; entries are never
		/// removed.
		/// </summary>
		private Hashtable m_tileCache = new Hashtable();

		public CTerraService(Control control) : base (control)
		{
		}

		public override string ToString()
		{
			return "TerraService";
		}

		public override DataSourceName[] DsNames
		{
			get 
			{
				DataSourceName[] ds = new DataSourceName[1];
				ds[0] = new DataSourceName("America","America");
				return ds;
			}
		}

		public override void Start(string city, string state, string country, string scale, int cx, int cy, string dsName) 
		{
			// Enum.Parse throws ArgumentException if no Scale member is named "Scale" plus the
			// scale text.
			m_sScale = (Scale)Enum.Parse(typeof(Scale), "Scale" + scale); 
			base.Start (city, state, country, scale, cx, cy, dsName);
		}

		private byte[] GetTile(TileId tid)
		{
			string key = String.Format("{0}_{1}_{2}_{3}_{4}",tid.Scale, tid.Scene, tid.Theme, tid.X, tid.Y);
			byte[] aby = m_tileCache[key] as byte[];
			if (aby == null) {
				aby = m_ts.GetTile(tid);
				m_tileCache[key] = aby;
			}
			return aby;
		}

		protected override void OnGetTiledImage()
		{
			Place place = new Place();
			place.City = m_city;
			place.State = m_state;
			place.Country = m_country;
			LonLatPt lonLatPt = m_ts.ConvertPlaceToLonLatPt(place);
			CallOutputTextEvent(String.Format("Breite={0:f2}°, Länge={1:f2}°",lonLatPt.Lat, lonLatPt.Lon));
			AreaBoundingBox areaBoundingBox = m_ts.GetAreaFromPt(lonLatPt, Theme.Photo, m_sScale, m_cx, m_cy);
			CallOutputTextEvent("NearestPlace=" + areaBoundingBox.NearestPlace);
			int TileNW_X = areaBoundingBox.NorthWest.TileMeta.Id.X;
			int TileNW_Y = areaBoundingBox.NorthWest.TileMeta.Id.Y;
			int TileNE_X = areaBoundingBox.NorthEast.TileMeta.Id.X;
			int TileSW_Y = areaBoundingBox.SouthWest.TileMeta.Id.Y;
			TileId t_id = areaBoundingBox.NorthWest.TileMeta.Id;
			for (int ix=TileNW_X; ix <= TileNE_X; ix++) 
			{
				// Tile Y counts northward, so rows run from the north-west Y down to the
				// south-west Y.
				for (int iy=TileNW_Y; iy >=TileSW_Y; iy--) 
				{
					t_id.X = ix;
					t_id.Y = iy;
					CallOutputTextEvent(String.Format("X={0}, Y={1}, Scene={2}",t_id.X, t_id.Y, t_id.Scene));
					using (Stream stream = new MemoryStream(GetTile(t_id))) 
					{
						using (Image image = Image.FromStream(stream)) 
						{
							// The north-west offset shifts the grid so the requested area starts
							// at zero; for example, the second column of 200-pixel tiles with
							// XOffset 50 lands at x = 150.
							int x = (ix - TileNW_X) * image.Width - areaBoundingBox.NorthWest.Offset.XOffset;
							int y = (TileNW_Y - iy) * image.Height - areaBoundingBox.NorthWest.Offset.YOffset;
							CallDrawImageEvent(image, x, y);
						}
					}
				}
			}
		}
	}
}
