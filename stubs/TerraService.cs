// Stand-in for the TerraService web service, which can't be reached here: it finds places in a
// small table, lays out the tile grid with a simple projection and draws placeholder tiles.
// No real imagery.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CityView.net.terraservice
{
	public enum Scale
	{
		Scale1m = 1, Scale2m = 2, Scale4m = 4, Scale8m = 8, Scale16m = 16, Scale32m = 32, Scale64m = 64
	}

	public enum Theme
	{
		Photo = 1
	}

	public class Place
	{
		public string City;
		public string State;
		public string Country;

		public override string ToString()
		{
			return String.Format("{0}, {1}, {2}", City, State, Country);
		}
	}

	public class LonLatPt
	{
		public double Lon;
		public double Lat;
	}

	public class TileId
	{
		public Theme Theme;
		public Scale Scale;
		public int Scene;
		public int X;
		public int Y;
	}

	public class TileMeta
	{
		public TileId Id;
	}

	public class Offset
	{
		public int XOffset;
		public int YOffset;
	}

	public class AreaCoordinate
	{
		public TileMeta TileMeta;
		public Offset Offset;
	}

	public class AreaBoundingBox
	{
		public AreaCoordinate NorthWest;
		public AreaCoordinate NorthEast;
		public AreaCoordinate SouthWest;
		public string NearestPlace;
	}

	// The place table that both service stand-ins look places up in.
	public static class Places
	{
		private static readonly Place[] s_places = {
			New("San Francisco", "CA", "USA"), New("Seattle", "WA", "USA"),
			New("New York", "NY", "USA"), New("Chicago", "IL", "USA") };
		private static readonly LonLatPt[] s_points = {
			Pt(-122.42, 37.77), Pt(-122.33, 47.61), Pt(-74.01, 40.71), Pt(-87.63, 41.88) };

		private static Place New(string city, string state, string country)
		{
			Place place = new Place();
			place.City = city;
			place.State = state;
			place.Country = country;
			return place;
		}

		private static LonLatPt Pt(double lon, double lat)
		{
			LonLatPt pt = new LonLatPt();
			pt.Lon = lon;
			pt.Lat = lat;
			return pt;
		}

		/// <summary>
		/// Only the four cities in the table resolve, matched on the whole "city, state, country"
		/// text ignoring case, and anything else throws; the real TerraService looks places up in
		/// its own gazetteer.
		/// </summary>
		public static LonLatPt Find(Place place)
		{
			for (int i = 0; i < s_places.Length; i++)
			{
				if (String.Equals(s_places[i].ToString(), place.ToString(), StringComparison.OrdinalIgnoreCase))
					return s_points[i];
			}
			throw new ArgumentException("Place not found: " + place);
		}

		public static string Nearest(LonLatPt pt)
		{
			int best = 0;
			for (int i = 1; i < s_places.Length; i++)
			{
				if (Distance(s_points[i], pt) < Distance(s_points[best], pt))
					best = i;
			}
			return s_places[best].ToString();
		}

		private static double Distance(LonLatPt a, LonLatPt b)
		{
			return Math.Pow(a.Lat - b.Lat, 2) + Math.Pow((a.Lon - b.Lon) * Math.Cos(a.Lat * Math.PI / 180), 2);
		}
	}

	public class TerraService
	{
		private const int TileSize = 200;

		public LonLatPt ConvertPlaceToLonLatPt(Place place)
		{
			return Places.Find(place);
		}

		public AreaBoundingBox GetAreaFromPt(LonLatPt point, Theme theme, Scale scale, int width, int height)
		{
			// Easting and northing in meters within the point's UTM zone, then in pixels.
			int scene = (int)Math.Floor((point.Lon + 180) / 6) + 1;
			double centralLon = scene * 6 - 183;
			double east = 500000 + (point.Lon - centralLon) * 111320 * Math.Cos(point.Lat * Math.PI / 180);
			double north = point.Lat * 110540;
			double left = Math.Floor(east / (int)scale - width / 2.0);
			double top = Math.Floor(north / (int)scale + height / 2.0);
			AreaBoundingBox box = new AreaBoundingBox();
			box.NorthWest = Corner(left, top, theme, scale, scene);
			box.NorthEast = Corner(left + width - 1, top, theme, scale, scene);
			box.SouthWest = Corner(left, top - height + 1, theme, scale, scene);
			box.NearestPlace = Places.Nearest(point);
			return box;
		}

		// The tile that holds the pixel whose left edge is x and whose top edge is top; Y grows northward.
		private static AreaCoordinate Corner(double x, double top, Theme theme, Scale scale, int scene)
		{
			AreaCoordinate corner = new AreaCoordinate();
			corner.TileMeta = new TileMeta();
			corner.TileMeta.Id = new TileId();
			corner.TileMeta.Id.Theme = theme;
			corner.TileMeta.Id.Scale = scale;
			corner.TileMeta.Id.Scene = scene;
			corner.TileMeta.Id.X = (int)Math.Floor(x / TileSize);
			corner.TileMeta.Id.Y = (int)Math.Ceiling(top / TileSize) - 1;
			corner.Offset = new Offset();
			corner.Offset.XOffset = (int)x - corner.TileMeta.Id.X * TileSize;
			corner.Offset.YOffset = (corner.TileMeta.Id.Y + 1) * TileSize - (int)top;
			return corner;
		}

		/// <summary>
		/// Only X and Y are read: the fill alternates with X+Y parity and the numbers are drawn on
		/// a PNG, whatever the theme, scale or scene, whereas the real service returns the stored
		/// image for that tile.
		/// </summary>
		public byte[] GetTile(TileId id)
		{
			using (Bitmap bitmap = new Bitmap(TileSize, TileSize))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear((id.X + id.Y) % 2 == 0 ? Color.LightGray : Color.WhiteSmoke);
					graphics.DrawRectangle(Pens.Gray, 0, 0, TileSize - 1, TileSize - 1);
					graphics.DrawString(String.Format("X={0}\nY={1}", id.X, id.Y), SystemFonts.DefaultFont, Brushes.Black, 5, 5);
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
