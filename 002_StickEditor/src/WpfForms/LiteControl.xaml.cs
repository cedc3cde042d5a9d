/*
 * Edits a LiteStick label in a WPF user control. The constructor fills the labels with localized
 * text, offers only goods with Id 0 or 3, restores the last chosen good from settings, builds a
 * LiteStick from stored lite settings and binds the layout to it. Each StickChanged event reads
 * the stick image on a task and hands it to the UI thread. Choosing a bar type rebuilds the
 * weight-range list, the stick height decides whether two info fields show, and Enter in a bound
 * text box pushes its text to the source.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.Properties;

namespace StickEditor.WpfForms
{
	public partial class LiteControl : UserControl
	{
		/// <summary>
		/// The one stick model behind the bindings, the handlers and the image refresh. It is
		/// assigned once, in the constructor.
		/// </summary>
		readonly LiteStick _llc;
		public LiteControl()
		{
			InitializeComponent();
			StickHighLbl.Content = Translate.Value("LiteControlStickHighLbl");
			BarcodePrefixLbl.Content = Translate.Value("BarcodePrefixLbl");
			BarcodeLbl.Content = Translate.Value("BarcodeLbl");
			InfoLabel1.Content = Translate.Value("InfoLabel1");
			InfoLabel2.Content = Translate.Value("InfoLabel2");
			InfoLabel3.Content = Translate.Value("InfoLabel3");
			PrintDateLbl.Content = Translate.Value("PrintDateLbl");
			Lbl1.Content = Translate.Value("Lbl1");
			Lbl2.Content = Translate.Value("Lbl2");
		
			// The LINQ Reverse call shows the two allowed goods in the opposite order to the
			// resource array.
			GoodsBox.ItemsSource =
				((Good[]) FindResource("Goods")).Where(e => e.Id == 0 || e.Id == 3).ToArray().Reverse();

			// Selects the good whose Id matches the saved setting. If none matches, SelectedItem
			// stays null and the stick starts with a null Good.
			if (GoodsBox.ItemsSource != null)
				foreach (var g in GoodsBox.ItemsSource.Cast<Good>().Where(good => good.Id == Properties.Settings.Default.SelectedLiteGood))
					GoodsBox.SelectedItem = g;

			var liteSettings = DataLayer.Instance.LiteSettingsGet();

			// The selection handlers are attached only after this line. Selecting the saved good
			// above would otherwise run Selector_OnSelectionChanged while _llc is still null.
			_llc = new LiteStick(liteSettings) {Good = (Good) GoodsBox.SelectedItem};
			
			GoodsBox.SelectionChanged += Selector_OnSelectionChanged;
			BarType.SelectionChanged += BarType_OnSelectionChanged;

			LayoutRoot.DataContext = _llc;
			// The image is set once here; later images arrive through llc_StickChanged.
			ImageLabel.Source = _llc.Image;
			_llc.StickChanged += llc_StickChanged;

			SetInfoVisable();
		}

		private void llc_StickChanged(object sender, EventArgs e)
		{
			// Reading the stick's Image runs on a thread-pool task. Only the assignment goes back
			// through Dispatcher.Invoke, because WPF elements may be touched only on their owning
			// thread.
			var thread = new System.Threading.Tasks.Task(ComputeBoundOp, (LiteStick) sender);
			thread.Start();
		}

		private void ComputeBoundOp(object obj)
		{
			var arg = obj as LiteStick;
			if (arg != null)
			{
				WriteableBitmap isrc = arg.Image;
				Dispatcher.Invoke(() =>
					{
						ImageLabel.Source = isrc;
					}
				);
			}
		}

		private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_llc.Good = (Good) ((ComboBox) sender).SelectedItem;
			// Stores the chosen good's Id so the next constructor run selects it again.
			Properties.Settings.Default.SelectedLiteGood = _llc.Good.Id;
		}

		private void Hight_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetInfoVisable();
		}

		private void SetInfoVisable()
		{
			// The null check covers any call made before the constructor has assigned _llc.
			if (_llc != null)
			{
				// A height of 30 hides both info fields and their labels, and 40 shows them. Any
				// other height leaves visibility as it was.
				if (_llc.Height == 30)
				{
					Info1.Visibility = Visibility.Hidden;
					Info2.Visibility = Visibility.Hidden;
					InfoLabel1.Visibility = Visibility.Hidden;
					InfoLabel2.Visibility = Visibility.Hidden;
				}

				if (_llc.Height == 40)
				{
					Info1.Visibility = Visibility.Visible;
					Info2.Visibility = Visibility.Visible;
					InfoLabel1.Visibility = Visibility.Visible;
					InfoLabel2.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Maps bar type 1, 2 or 3 to four weight ranges, where SelectedValue 0 to 3 picks the
		/// step. For example, type 3 with value 1 reads "0.01 to 99.99 Kg", and each lower type
		/// adds one digit to every maximum. Any other type returns null, which empties the list.
		/// </summary>
		ListElement[] GenListWeightType(int type)
		{
			switch (type)
			{
				case 3:
					return new[]
						{
							new ListElement
								{
									SelectedValue = 0,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.001 " + Translate.Value("LiteControlTo") + " 9.999 " + Translate.Value("Kg")
								},
							new ListElement
								{
									SelectedValue = 1,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.01 " + Translate.Value("LiteControlTo") + " 99.99 " + Translate.Value("Kg")
								},
							new ListElement
								{
									SelectedValue = 2,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.1 " + Translate.Value("LiteControlTo") + " 999.9 " + Translate.Value("Kg")
								},
							new ListElement
								{
									SelectedValue = 3,
									DisplayValue = Translate.Value("LiteControlFrom") + " 1 " + Translate.Value("LiteControlTo") + " 9999 " + Translate.Value("Kg")
								}
						};
				case 2:
					return new[]
						{
							new ListElement
								{
									SelectedValue = 0,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.001 " + Translate.Value("LiteControlTo") + " 99.999 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 1,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.01 " + Translate.Value("LiteControlTo") + " 999.99 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 2,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.1 " + Translate.Value("LiteControlTo") + " 9999.9 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 3,
									DisplayValue = Translate.Value("LiteControlFrom") + " 1 " + Translate.Value("LiteControlTo") + " 99999 " + Translate.Value("Kg")
								}
						};
				case 1:
					return new[]
						{
							new ListElement
								{
									SelectedValue = 0,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.001 " + Translate.Value("LiteControlTo") + " 999.999 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 1,
									DisplayValue = Translate.Value("LiteControlFrom") + "  0.01 " + Translate.Value("LiteControlTo") + " 9999.99 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 2,
									DisplayValue = Translate.Value("LiteControlFrom") + " 0.1 " + Translate.Value("LiteControlTo") + " 99999.9 " + Translate.Value("Kg")
								},

							new ListElement
								{
									SelectedValue = 3,
									DisplayValue = Translate.Value("LiteControlFrom") + " 1 " + Translate.Value("LiteControlTo") + " 999999 " + Translate.Value("Kg")
								}
						};
				default:
					return null;
			}
		}

		private void BarType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetWeightTypes();
		}

		private void SetWeightTypes()
		{
			// A null BarType.SelectedValue converts to 0, so it takes the default case and the
			// list is cleared.
			weightType.ItemsSource = GenListWeightType(Convert.ToInt32(BarType.SelectedValue));
			// The new list may have dropped the selection: select the stick's weight type again.
			weightType.GetBindingExpression(ComboBox.SelectedValueProperty)?.UpdateTarget();
		}

		private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
		{
			// Return commits the text at once, without waiting for the binding's own update
			// trigger.
			if (e.Key == Key.Return)
			{
				var textBox = sender as TextBox;
				if (textBox != null)
				{
					var binding = textBox.GetBindingExpression(TextBox.TextProperty);
					binding?.UpdateSource();
				}
			}
		}
	}
}
