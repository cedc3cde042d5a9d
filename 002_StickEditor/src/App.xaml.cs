using System;
using System.IO;
using System.Threading;
using System.Windows;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.WpfForms;

namespace StickEditor
{
    public partial class App
    {
        private static int _lastId;

        /// <summary>
        /// Edition from the Mode setting: "1" the 'te' edition, "0" the 'pf' edition.
        /// </summary>
        public static string Mode { get; set; }

        /// <summary>
        /// Start by another program for one template:
        /// StickEditor.exe &lt;database path&gt; &lt;template id&gt; &lt;label height&gt;.
        /// </summary>
        public static class FromSyviRen
        {
            public static bool work;
            public static int openTeampleteHeight;
        }

        /// <summary>
        /// A new id for every element, from any thread.
        /// </summary>
        public static int GetUniqueId()
        {
            return Interlocked.Increment(ref _lastId);
        }

        /// <summary>
        /// Interface texts and help files in the language with this code ("419", "409", ...).
        /// </summary>
        internal static void SetLanguage(string code)
        {
            FontsSet.Language = code;
            Translate.InitTr(code);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Mode = StickEditor.Properties.Settings.Default.Mode;
            SetLanguage(StickEditor.Properties.Settings.Default.Language);

            if (e.Args.Length == 3)
            {
                OpenTemplate(e.Args[0], int.Parse(e.Args[1]), int.Parse(e.Args[2]));
                return;
            }

            // A relative path counts from the program's folder.
            Settings.BaseName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                StickEditor.Properties.Settings.Default.BaseName);
            DataLayer.CreateDatabaseIfMissing(Settings.BaseName);
            MainWindow = new WpfForms.MainWindow();
            MainWindow.Show();
        }

        /// <summary>
        /// The FromSyviRen start: the editor for this template alone; the program ends when it
        /// closes.
        /// </summary>
        private void OpenTemplate(string baseName, int stickId, int height)
        {
            Settings.BaseName = baseName;
            if (!File.Exists(baseName))
            {
                Quit(string.Format(Translate.Value("AppStartTemplateBaseNotFoundForTheSpecified"), baseName));
                return;
            }

            Stick stick;
            try
            {
                DataLayer.Instance.TestDb(baseName);
                stick = DataLayer.Instance.StickGet(stickId);
            }
            catch (Exception ex)
            {
                Quit(ex.Message);
                return;
            }

            // StickGet leaves the height 0 when no template has this id.
            if (stick.Height == 0)
            {
                Quit(string.Format(Translate.Value("AppStartTemplateByIdNotFound"), stickId));
                return;
            }

            FromSyviRen.work = true;
            FromSyviRen.openTeampleteHeight = height;
            MainWindow = new StickForm(null, stickId, stick.Descriptiont, WindowState.Normal);
            MainWindow.Show();
        }

        private void Quit(string message)
        {
            MessageBox.Show(message, Translate.Value("MainWindowError1"), MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            StickEditor.Properties.Settings.Default.Save();
            // Only a start that opened its window has a database to tidy: a FromSyviRen start
            // quits before that when TestDb refuses the file or the file is missing.
            if (MainWindow != null)
            {
                DataLayer.Instance.DbOnClose();
            }
            base.OnExit(e);
        }
    }
}
