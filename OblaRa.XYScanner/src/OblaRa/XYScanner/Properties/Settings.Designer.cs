using System.Configuration;

namespace OblaRa.XYScanner.Properties
{
    /// <summary>
    /// User settings kept between runs: whether a load position is held and which of the three
    /// load slots (1 to 3, 0 for none) was used last.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LoadingPosition
        {
            get => (bool)this["LoadingPosition"];
            set => this["LoadingPosition"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SavedLoadPosition
        {
            get => (int)this["SavedLoadPosition"];
            set => this["SavedLoadPosition"] = value;
        }
    }
}
