// Helpers/Settings.cs
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ZenveZa.Helpers {
  /// <summary>
  /// This is the Settings static class that can be used in your Core solution or in any
  /// of your client applications. All settings are laid out the same exact way with getters
  /// and setters. 
  /// </summary>
  public static class Settings {
    /// <summary>
    /// Stored key name; renaming it loses values already saved on devices.
    /// </summary>
    private const string UserAvailableKey = "IsUserAvailable";
    private static readonly bool UserAvailableKeyDefault = false;

    private static ISettings AppSettings {
      get {
        return CrossSettings.Current;
      }
    }

    /// <summary>
    /// Persisted through the platform settings store; reads false until first set.
    /// </summary>
    public static bool UserAvailable {
      get {
        return AppSettings.GetValueOrDefault(UserAvailableKey, UserAvailableKeyDefault);
      }
      set {
        AppSettings.AddOrUpdateValue(UserAvailableKey, value);
      }
    }
  }
}
