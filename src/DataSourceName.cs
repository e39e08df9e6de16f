/*
 * Pairs a data source's name with its description. ToString returns only the name, which is what
 * list controls show.
 */
using System;

namespace CityView
{
	internal class DataSourceName
	{
		private string m_name;
		private string m_description;

		public DataSourceName(string name, string description)
		{
			m_name = name;
			m_description = description;
		}

		public string Name
		{
			get { return m_name; }
		}

		public string Description
		{
			get { return m_description; }
		}

		public override string ToString()
		{
			return m_name;
		}
	}
}
