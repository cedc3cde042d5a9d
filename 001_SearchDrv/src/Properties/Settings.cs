using System.Configuration;

namespace SearchDrv.Properties
{
    /// <summary>
    /// Settings of the terminal search. User scope, so that App saves them on exit and they can
    /// be changed in user.config.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// UDP port the terminals listen on for the search request.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5001")]
        public int DestPort
        {
            get => (int)this["DestPort"];
            set => this["DestPort"] = value;
        }

        /// <summary>
        /// UDP send and receive timeout, ms. A scan ends at the first receive timeout, so it must
        /// outlast a terminal's answer.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public int SearchTime
        {
            get => (int)this["SearchTime"];
            set => this["SearchTime"] = value;
        }

        /// <summary>
        /// Serial read and write timeout, ms (34 bytes at 57600 baud take about 6 ms).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("500")]
        public int ComPortTimeOut
        {
            get => (int)this["ComPortTimeOut"];
            set => this["ComPortTimeOut"] = value;
        }

        /// <summary>
        /// Address the UDP search request goes to.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("255.255.255.255")]
        public string BroadcastAddress
        {
            get => (string)this["BroadcastAddress"];
            set => this["BroadcastAddress"] = value;
        }
    }
}
