/*
 * Dialog for entering or editing one scale's name, serial number and connection, which is either
 * an RS-232 port name or an IPv4 address with port. The constructor fills the fields through
 * Initialize, which splits an existing address into four octet boxes and a port box and offers the
 * COM ports that Link.GetComList reports. Input is filtered to digits, and the octet and port
 * boxes turn orange-red when out of range. SaveClick closes with DialogResult true only when the
 * chosen connection passes Scale.ComValid or Scale.IpValid, after which the caller reads
 * NameScale, SerialScale and InterfaceScale.
 */
using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SearchDrv
{
    /// <summary>
    /// Логика взаимодействия для AddEntry.xaml
    /// </summary>
    public partial class AddEntry
    {
        public AddEntry(Window owner, string name, uint? serial, string netInterface)
        {
            InitializeComponent();
            Owner = owner;
            // Any value other than the empty string, null included, relabels the dialog for
            // editing an existing entry.
            if (netInterface != string.Empty)
            {
                AddTerminalLabel.Content = @"Изменить";
            }
            Initialize(name, serial, netInterface);
        }

        public string NameScale => TerminalNameBox.Text;

        public uint SerialScale
        {
            get
            {
                // Text that is empty or not a valid uint yields 0.
                uint.TryParse(TerminalNoBox.Text, out uint serialScale);
                return serialScale;
            }
        }

        public string InterfaceScale
        {
            get
            {
                // Index 0 is RS-232 and 1 is Ethernet, in the order Initialize adds them; any
                // other index, including no selection, reads the IP boxes.
                if (ConnTypeBox.SelectedIndex != 0)
                {
                    return GetIp();
                }
                return PortRsComboBox.Text;
            }
        }

        private void Initialize(string name, uint? serial, string netInterface)
        {
            if (serial != null)
            {
                TerminalNoBox.Text = serial.ToString();
            }
            TerminalNameBox.Text = name;
            foreach (string str in Link.GetComList())
            {
                PortRsComboBox.Items.Add(str);
            }
            ConnTypeBox.Items.Add("RS-232");
            ConnTypeBox.Items.Add("Ethernet");
            if (Scale.ComValid(netInterface))
            {
                // A saved port that is not currently reported is still added, so the existing
                // entry can be shown and kept.
                if (!PortRsComboBox.Items.Contains(netInterface))
                {
                    PortRsComboBox.Items.Add(netInterface);
                }
                PortRsComboBox.SelectedItem = netInterface;
                ConnTypeBox.SelectedIndex = 0;
            }
            else if (Scale.IpValid(netInterface))
            {
                string[] strArray = netInterface.Split(':');
                Port.Text = strArray[1];
                string[] strArray2 = strArray[0].Split('.');
                Ip1.Text = strArray2[0];
                Ip2.Text = strArray2[1];
                Ip3.Text = strArray2[2];
                Ip4.Text = strArray2[3];
                ConnTypeBox.SelectedIndex = 1;
            }
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            // Setting Handled and leaving DialogResult unset keeps the dialog open after each
            // error message.
            if (ConnTypeBox.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Не выбран тип подключения!", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                e.Handled = true;
            }
            else if (!(Scale.ComValid(PortRsComboBox.Text) && (ConnTypeBox.SelectedIndex == 0)) && !(Scale.IpValid(GetIp()) && (ConnTypeBox.SelectedIndex == 1)))
            {
                MessageBox.Show(this, "Неверный адрес!", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                e.Handled = true;
            }
            else
            {
                uint.TryParse(TerminalNoBox.Text, out uint num);
                // A true DialogResult tells the caller it may read the entered values.
                DialogResult = true;
                Close();
            }
        }

        private string GetIp()
        {
            // All five boxes must be filled; otherwise the empty string is returned, which IpValid
            // rejects.
            if ((((Ip1.Text == string.Empty) || (Ip2.Text == string.Empty)) || (Ip3.Text == string.Empty)) || ((Ip4.Text == string.Empty) || (Port.Text == string.Empty)))
            {
                return string.Empty;
            }
            return (Convert.ToInt16(Ip1.Text) + "." + Convert.ToInt16(Ip2.Text) + "." + Convert.ToInt16(Ip3.Text) + "." + Convert.ToInt16(Ip4.Text) + ":" + Convert.ToInt32(Port.Text));
        }

        private void ConnTypeBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ConnTypeBox.SelectedIndex == 0)
            {
                ipBlock.Visibility = Visibility.Collapsed;
                PortRsComboBox.Visibility = Visibility.Visible;
                RsPort.Content = "Порт RS-232:";
            }
            else
            {
                ipBlock.Visibility = Visibility.Visible;
                PortRsComboBox.Visibility = Visibility.Collapsed;
                RsPort.Content = "IP адрес и порт:";
            }
            RsPort.Visibility = Visibility.Visible;
        }

        private void CancelButton_OnClickClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void IpGroupTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            // After three characters, focus moves on to the next octet box, or from the fourth
            // octet to the port box, so an address can be typed without tabbing.
            if (box.Text.Length == 3)
            {
                if (box.Equals(Ip1))
                {
                    Ip2.Focus();
                }
                if (box.Equals(Ip2))
                {
                    Ip3.Focus();
                }
                if (box.Equals(Ip3))
                {
                    Ip4.Focus();
                }
                if (box.Equals(Ip4))
                {
                    Port.Focus();
                }
            }
            // Unparsable text counts as 0 and stays white. A value above 255, such as 300, only
            // turns the box orange-red, and IpValid then rejects the address on saving.
            int.TryParse(box.Text, out int num);
            box.Background = (num > 0xff) ? ((System.Windows.Media.Brush)new SolidColorBrush(System.Windows.Media.Colors.OrangeRed)) : ((System.Windows.Media.Brush)new SolidColorBrush(System.Windows.Media.Colors.White));
        }

        private void Port_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            int.TryParse(box.Text, out int num);
            // Same marking for the port, with 65535 as the largest allowed value.
            box.Background = (num > 0xffff) ? ((System.Windows.Media.Brush)new SolidColorBrush(System.Windows.Media.Colors.OrangeRed)) : ((System.Windows.Media.Brush)new SolidColorBrush(System.Windows.Media.Colors.White));
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Marking the composition handled when it contains any non-digit keeps letters, signs
            // and separators out of these boxes.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
