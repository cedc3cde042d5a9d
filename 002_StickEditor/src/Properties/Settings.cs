using System.Configuration;

namespace StickEditor.Properties
{
    /// <summary>
    /// User settings of the editor. User scope, so that App saves them on exit and they can be
    /// changed in user.config.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// Capacity of the undo and redo stacks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("20")]
        public int UndoRedoMaxStep
        {
            get => (int)this["UndoRedoMaxStep"];
            set => this["UndoRedoMaxStep"] = value;
        }

        /// <summary>
        /// Id of the good last chosen in the PRO, receipt and editor screens.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SelectedProGood
        {
            get => (int)this["SelectedProGood"];
            set => this["SelectedProGood"] = value;
        }

        /// <summary>
        /// Id of the good last chosen in the LITE screen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SelectedLiteGood
        {
            get => (int)this["SelectedLiteGood"];
            set => this["SelectedLiteGood"] = value;
        }

        /// <summary>
        /// Id of the template last previewed in the PRO screen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LastSelectedLabel
        {
            get => (int)this["LastSelectedLabel"];
            set => this["LastSelectedLabel"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowGrid
        {
            get => (bool)this["ShowGrid"];
            set => this["ShowGrid"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HiLightElements
        {
            get => (bool)this["HiLightElements"];
            set => this["HiLightElements"] = value;
        }

        /// <summary>
        /// Group1Open..Group4Open: the editor's palettes of text fields, barcodes, graphics and
        /// images are expanded.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Group1Open
        {
            get => (bool)this["Group1Open"];
            set => this["Group1Open"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Group2Open
        {
            get => (bool)this["Group2Open"];
            set => this["Group2Open"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Group3Open
        {
            get => (bool)this["Group3Open"];
            set => this["Group3Open"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Group4Open
        {
            get => (bool)this["Group4Open"];
            set => this["Group4Open"] = value;
        }

        /// <summary>
        /// Path of the template database; a relative path counts from the program's folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Sticks.db")]
        public string BaseName
        {
            get => (string)this["BaseName"];
            set => this["BaseName"] = value;
        }

        /// <summary>
        /// Interface language: the LCID in hex without leading zero ("419" Russian, "409" English).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("419")]
        public string Language
        {
            get => (string)this["Language"];
            set => this["Language"] = value;
        }

        /// <summary>
        /// Edition (App.Mode): "0" or "1".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public string Mode
        {
            get => (string)this["Mode"];
            set => this["Mode"] = value;
        }
    }
}
