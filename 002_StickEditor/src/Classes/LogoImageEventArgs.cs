using System;

namespace StickEditor.Classes
{
    public class LogoImageEventArgs : EventArgs
    {
        /// <summary>
        /// The picture just saved.
        /// </summary>
        public LogoImage NewLogoImage { get; set; }
    }
}
