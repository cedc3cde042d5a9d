using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using StickEditor.Data;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// The menu and the shown screen: LITE, PRO or receipt.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Language codes in the order of the Lang members.
        /// </summary>
        private static readonly string[] LangCodes = { "419", "409", "42B", "410", "43F", "40C" };

        /// <summary>
        /// The shown screen, named by its help topic.
        /// </summary>
        private HelpHelper.HelpTopics _screen = HelpHelper.HelpTopics.Pro;

        public MainWindow()
        {
            InitializeComponent();
            foreach (Lang lang in Enum.GetValues(typeof(Lang)))
            {
                var item = new MenuItem { Header = lang.ToString(), Tag = LangCodes[(int)lang] };
                item.Click += LanguageItem_OnClick;
                LanguageMenuItem.Items.Add(item);
            }
            SetTexts();
            ShowScreen();
        }

        private void SetTexts()
        {
            Title = Translate.Value("MainWindowTitle");
            FileMenuItem.Header = Translate.Value("MainWindowFileMenuItem");
            OpenMenuItem.Header = Translate.Value("MainWindowOpenMenuItem");
            ExitMenuItem.Header = Translate.Value("MainWindowExitMenuItem");
            TemplateMenuItem.Header = Translate.Value("MainWindowTemplateMenuItem");
            LiteMenuItem.Header = Translate.Value("MainWindowLITEMenuItem");
            ProMenuItem.Header = Translate.Value("MainWindowPROMenuItem");
            ReceiptMenuItem.Header = Translate.Value("MainWindowReceiptMenuItem");
            LanguageMenuItem.Header = Translate.Value("MainWindowLanguageLabel");
            HelpMenuItem.Header = Translate.Value("MainWindowHelpMenuItem");
            foreach (MenuItem item in LanguageMenuItem.Items)
            {
                item.IsChecked = (string)item.Tag == Properties.Settings.Default.Language;
            }
        }

        /// <summary>
        /// A new screen reads the database and the texts afresh.
        /// </summary>
        private void ShowScreen()
        {
            switch (_screen)
            {
                case HelpHelper.HelpTopics.Lite:
                    ScreenHost.Content = new LiteControl();
                    break;
                case HelpHelper.HelpTopics.Receipt:
                    ScreenHost.Content = new Receipt();
                    break;
                default:
                    ScreenHost.Content = new ProControl();
                    break;
            }
        }

        private void ScreenMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender == LiteMenuItem)
                _screen = HelpHelper.HelpTopics.Lite;
            else if (sender == ReceiptMenuItem)
                _screen = HelpHelper.HelpTopics.Receipt;
            else
                _screen = HelpHelper.HelpTopics.Pro;
            ShowScreen();
        }

        private void OpenMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = string.Format(Translate.Value("MainWindowDbFiles"), "db") };
            if (dialog.ShowDialog(this) != true) return;

            // TestDb refuses a file that is not a template database of this program.
            try
            {
                DataLayer.Instance.TestDb(dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Translate.Value("MainWindowError1"), MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            Settings.BaseName = dialog.FileName;
            Properties.Settings.Default.BaseName = dialog.FileName;
            ShowScreen();
        }

        private void ExitMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HelpMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            HelpHelper.Show(_screen);
        }

        private void LanguageItem_OnClick(object sender, RoutedEventArgs e)
        {
            string code = (string)((MenuItem)sender).Tag;
            Properties.Settings.Default.Language = code;
            App.SetLanguage(code);
            SetTexts();
            ShowScreen();
        }
    }
}
