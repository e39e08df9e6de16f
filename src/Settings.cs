/*
 * Per-user stored credentials for the MapPoint service, both empty by default.
 */
using System;
using System.Configuration;

namespace CityView
{
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the one shared instance so that reads and writes from any thread are
		/// locked.
		/// </summary>
		private static Settings m_default = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return m_default; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string UserName
		{
			get { return (string)this["UserName"]; }
			set { this["UserName"] = value; }
		}

		[UserScopedSetting, DefaultSettingValue("")]
		public string Password
		{
			get { return (string)this["Password"]; }
			set { this["Password"] = value; }
		}
	}
}
