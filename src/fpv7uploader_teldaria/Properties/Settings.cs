using System;
using System.Configuration;

namespace fpv7uploader_teldaria.Properties {
  /// <summary>The program's settings: the service's addresses and keys from its .config file, and the remembered account.</summary>
  internal sealed class Settings : ApplicationSettingsBase {
    private static Settings defaultInstance = (Settings)Synchronized(new Settings());

    public static Settings Default {
      get { return defaultInstance; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("http://127.0.0.1:8642/api")]
    public string URL {
      get { return (string)this["URL"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("http://127.0.0.1:8642/")]
    public string WebPage {
      get { return (string)this["WebPage"]; }
    }

    [ApplicationScopedSetting]
    [DefaultSettingValue("http://127.0.0.1:8642/privacy")]
    public string PRIVACY_PAGE {
      get { return (string)this["PRIVACY_PAGE"]; }
    }

    /// <summary>The authentication parameters that every request carries, as a query string.</summary>
    [ApplicationScopedSetting]
    [DefaultSettingValue("api_key=fpv7uploader")]
    public string Keys {
      get { return (string)this["Keys"]; }
    }

    /// <summary>The remembered account, encrypted; empty when none is remembered.</summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string Account {
      get { return (string)this["Account"]; }
      set { this["Account"] = value; }
    }
  }
}
