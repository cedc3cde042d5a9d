/*
 * Lists the stick templates from DataLayer in a grid and shows the selected one in PreviewControl.
 * On load the list is filled, the rows are numbered with TerminalId from 4, type-122 element data
 * is migrated and the first row is selected. The add, delete, copy and edit dialogs change data
 * through DataLayer, then rebuild the list or refresh the preview. Selection changes move the
 * height and description handlers from removed rows to added rows, so edits to the selected row
 * redraw the preview. When the grid loads with no templates, a timer prompts to create one after
 * half a second.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using StickEditor.Classes;
using StickEditor.Data;
using Colors = System.Windows.Media.Colors;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Windows.Forms;
using Application = System.Windows.Application;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace StickEditor.WpfForms
{
    /// <summary>
    ///     Interaction logic for ProControl.xaml
    /// </summary>
    public partial class ProControl
    {
        /// <summary>
        /// Rows bound to the grid; fill and delete replace it with a fresh DataLayer list, while
        /// add appends to it.
        /// </summary>
        private ObservableCollection<StickListElement> _labels;
        private List<string> index;

        public ProControl()
        {
            InitializeComponent();
            TitleLbl.Content = Translate.Value("ProControlTitleLbl");
            //labels list
            LabelsListGrid.Columns[0].Header = Translate.Value("TemplateID");
            // Columns are addressed by position, so reordering the XAML columns would put these
            // headers on the wrong columns.
            LabelsListGrid.Columns[1].Header = Translate.Value("TemplateName");
            LabelsListGrid.Columns[2].Header = Translate.Value("HighMM");

            CreateBtn.Content = Translate.Value("ProControlCreateBtn");

            DeleteBtn.Content = Translate.Value("Delete");

            FromStdBtn.Content = Translate.Value("ApplyStd");

            FromExistBtn.Content = Translate.Value("ProControlFromExistBtn");

            EditBtn.Content = Translate.Value("Edit");
        }

        private void FillLabelList()
        {
            // The handler is detached while the list is rebuilt so that setting the selection
            // below does not trigger a second preview build; it is re-attached at the end, and
            // the first row gets the change handlers that the selection handler would attach.
            LabelsListGrid.SelectionChanged -= LabelsGrid_SelectionChanged;
            // Paired with EndInit below so the grid applies the whole rebuild as one batch.
            LabelsListGrid.BeginInit();
            _labels = DataLayer.Instance.SticksGet();
            // Rows are numbered in list order from 4, so the third row gets 6; add and delete
            // follow the same numbering.
            int terminalId = 4;
            foreach (var le in _labels)
            {
                le.TerminalId = terminalId;

                // Each stick is loaded in full to reach its elements and is saved back below even
                // when no element changed.
                Stick b = DataLayer.Instance.StickGet(le.Id);

                foreach (LabelElement element in b.Elements)
                {
                    // Elements of type 122 whose second character is not char 29 get "0" and char
                    // 29 prepended, so "AB" becomes "0", char 29, "AB". After that Data[1] is char
                    // 29, so the check leaves the element alone on later loads. Data shorter than
                    // two characters has no char 29 there and is prepended too.
                    if (element.ElementTypeId == 122 && (element.Data.Length < 2 || element.Data[1] != Convert.ToChar(29)))
                    {
                        element.Data = "0" + Convert.ToChar(29) + element.Data;
                    }
                }

                DataLayer.Instance.UpdateStick(b);

                terminalId++;
            }
            // Set directly, as add and delete do: their ItemsSource replaces the XAML binding.
            LabelsListGrid.ItemsSource = _labels;
            // On an empty list nothing is selected, and BuildPreview then leaves the preview
            // untouched.
            if (_labels.Count > 0)
            {
                StickListElement element = _labels[0];
                LabelsListGrid.SelectedItem = element;
                element.SticHeightChanged += item_SticHeightChanged;
                element.StickDescriptionChanged += item_StickDescriptionChanged;
            }

            //preview
            BuildPreview();
            UpdateLayout();
            LabelsListGrid.EndInit();
            LabelsListGrid.SelectionChanged += LabelsGrid_SelectionChanged;
        }
        private void AddLabelBtnClick(object sender, RoutedEventArgs e)
        {
            InputStickParams inputParamDialog = new InputStickParams(Application.Current.MainWindow);
            // A cancelled or closed dialog adds nothing.
            if (inputParamDialog.ShowDialog() != true) return;

            int height = inputParamDialog.HeightValue;

            // The new row starts with Id -1 and is passed to StickUpdateHeader before it is
            // listed.
            var lbl = new StickListElement(inputParamDialog.Answer.Trim(), height, -1);

            DataLayer.Instance.StickUpdateHeader(lbl);
            // Continues the numbering: with three rows already listed, the new row gets 7.
            lbl.TerminalId = _labels.Count + 4;
            _labels.Add(lbl);
            // ItemsSource is cleared and set again to the same collection so the grid rebinds its
            // rows.
            LabelsListGrid.ItemsSource = null;
            LabelsListGrid.ItemsSource = _labels;
            // Selecting the new row raises SelectionChanged, which attaches its change handlers
            // and builds its preview.
            LabelsListGrid.SelectedItem = lbl;
        }

        private void DeleteButtonClick(object sender, RoutedEventArgs e)
        {
            DeleteSelectedLabels();
        }

        private void DeleteSelectedLabels()
        {
            if (LabelsListGrid.SelectedItem == null) return;

            // The translated captions are registered just before Show and unregistered right after
            // it; timer_Tick uses the same pattern.
            MessageBoxManager.Yes = Translate.Value("Yes");
            MessageBoxManager.No = Translate.Value("No");
            MessageBoxManager.Register();
            MessageBoxResult res = MessageBox.Show(
                Translate.Value("ProControlApplyDelete"),
                Translate.Value("Warning2"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            MessageBoxManager.Unregister();
            if (res != MessageBoxResult.Yes) return;

            LabelsListGrid.BeginInit();
            DataLayer.Instance.StickDelete((((StickListElement)LabelsListGrid.SelectedItem)).Id);

            // The list is reloaded from DataLayer rather than removing the row, and TerminalId is
            // renumbered from 4 so the ids stay contiguous.
            _labels = DataLayer.Instance.SticksGet();
            int terminalId = 4;
            foreach (var le in _labels)
            {
                le.TerminalId = terminalId;
                
                terminalId++;
            }
            LabelsListGrid.ItemsSource = _labels;
            // Selecting the first row rebuilds the preview through SelectionChanged; with no rows
            // left, the preview is asked to build id -1 instead.
            if (LabelsListGrid.Items.Count > 0)
                LabelsListGrid.SelectedItem = LabelsListGrid.Items[0];
            else PreviewControl.BuildLabel(-1);
            LabelsListGrid.EndInit();
        }

        private void AcceptLabel(object sender, RoutedEventArgs e)
        {
            CopyLabel(Translate.Value("ProControlWorkStickers"), false);                                                                
        }

        /// <summary>
        /// Shared by both copy buttons: header and librarian go to the LabelSelect dialog, and the
        /// dialog's choice is passed to StickElementsCopy together with the selected template's id.
        /// </summary>
        private void CopyLabel(string header, bool librarian)
        {
            var selected = GetSelectedLabel();
            if (selected == null) return;

            var d = new LabelSelect(Application.Current.MainWindow, header, librarian, selected.Id);
            d.ShowDialog();
            if (d.DialogResult != true) return;
            int id = ((LabelSelect)d).Selected;
            // A negative Selected value is treated as no choice.
            if (id < 0) return;
            //copy
            DataLayer.Instance.StickElementsCopy(selected.Id, id);
            // The list is rebuilt, so the selection moves back to the first row.
            FillLabelList();
        }

        private void AcceptLabelLab(object sender, RoutedEventArgs e)
        {
            CopyLabel(Translate.Value("ProControlLybraryStickers"),true);
        }

        /// <summary>
        /// Returns the selected row, or warns and returns null; every caller stops on null.
        /// </summary>
        private StickListElement GetSelectedLabel()
        {
            if (LabelsListGrid.SelectedItem != null) return (StickListElement)LabelsListGrid.SelectedItem;
            MessageBox.Show(Translate.Value("CreateTemplateFirst"), Translate.Value("Warning2"), MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
            return null;
        }


        private void EditButtonClick(object sender, RoutedEventArgs e)
        {
            EditSelectedLabel();
        }

        private void EditSelectedLabel()
        {
            var stickListElement = GetSelectedLabel();
            if (stickListElement == null) return;
            var d = new StickForm(Application.Current.MainWindow, stickListElement.Id, stickListElement.Descriptiont, 
                Application.Current.MainWindow.WindowState);
            d.ShowDialog();
            // After the modal editor closes, the preview reselects from settings, the row's header
            // is refreshed and the preview is rebuilt.
            PreviewControl.SetSelectedGoodFromSettings();
            stickListElement.UpdateHeader();
            BuildPreview();
        }


        private void LabelsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Получаем обычные аргументы, если не нужно пробросить сообщение класса UserControl выйти
            
            if (e != null && e.OriginalSource != sender) return;
            // Handlers follow the selection: added rows subscribe and removed rows unsubscribe, so
            // only the selected row's edits redraw the preview. With a null e, only the preview is
            // rebuilt.
            if ((e != null) && (e.AddedItems.Count > 0))
            {
                foreach (StickListElement addedItem in e.AddedItems)
                {
                    addedItem.SticHeightChanged += item_SticHeightChanged;
                    addedItem.StickDescriptionChanged += item_StickDescriptionChanged;
                }
            }

            if ((e != null) && (e.RemovedItems.Count > 0))
            {
                foreach (StickListElement addedItem in e.RemovedItems)
                {
                    addedItem.SticHeightChanged -= item_SticHeightChanged;
                    addedItem.StickDescriptionChanged -= item_StickDescriptionChanged;
                }
            }

            BuildPreview();

        }

        private void BuildPreview()
        {
            if ((StickListElement)LabelsListGrid.SelectedItem != null)
            {
                // The selected id is stored in the LastSelectedLabel setting each time the preview
                // is built; nothing happens without a selection.
                Properties.Settings.Default.LastSelectedLabel = ((StickListElement)LabelsListGrid.SelectedItem).Id;
                PreviewControl.BuildLabel(((StickListElement)LabelsListGrid.SelectedItem).Id);
            }
           
        }

        /// <summary>
        /// A height change rebuilds the whole preview, while a description change only updates its
        /// name label.
        /// </summary>
        private void item_SticHeightChanged(object sender, EventArgs e)
        {
            StickListElement stickListElement = sender as StickListElement;
            if (stickListElement != null)
            {
                PreviewControl.BuildLabel(stickListElement.Id);
            }
        }
        private void item_StickDescriptionChanged(object sender, EventArgs e)
        {
            StickListElement stickListElement = sender as StickListElement;
            if (stickListElement != null)
            {
                PreviewControl.UpdateNameLabel(stickListElement.Descriptiont);
            }
        }

        private void LabelsGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key goes through the same confirmation as the Delete button.
            if (e.Key ==Key.Delete)
            {
                DeleteSelectedLabels();
            }
        }

       

        private void ProControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            FillLabelList();
        }

        private void LabelsGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSelectedLabel();
        }

        /// <summary>
        /// Used as a one-shot delay for the empty-list prompt.
        /// </summary>
        System.Windows.Forms.Timer tempTimer;

        void timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before the message box so it does not tick again while the
            // dialog is open.
            tempTimer.Stop();

            MessageBoxManager.Yes = Translate.Value("Yes");
            MessageBoxManager.No = Translate.Value("No");
            MessageBoxManager.Register();
            MessageBoxResult res = MessageBox.Show(Application.Current.MainWindow,
                Translate.Value("ProControlCreateNewTeamplateQuestion"),
                Translate.Value("Warning2"), MessageBoxButton.YesNo, MessageBoxImage.Question);
            MessageBoxManager.Unregister();
            if (res != MessageBoxResult.Yes) return;

            // Sender and args are not read by AddLabelBtnClick, so nulls are passed.
            AddLabelBtnClick(null, null);
        }

        private void LabelsListGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on ProControl_OnLoaded having filled _labels; only an empty list starts the
            // 500 ms timer that asks to create a template.
            if (_labels.Count == 0)
            {
                tempTimer = new System.Windows.Forms.Timer();
                tempTimer.Interval = 500;
                tempTimer.Tick += timer_Tick;
                tempTimer.Start();
            }
        }

        
    }
}
