using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SearchDrv.Properties;

namespace SearchDrv
{
    /// <summary>
    /// The driver's device list in a grid, with the search and the connection test.
    /// </summary>
    public partial class MainWindow
    {
        private ObservableCollection<Scale> _scales;

        public MainWindow()
        {
            InitializeComponent();
            LoadList();
        }

        private Scale Current => ScaleGrid.SelectedItem as Scale;

        private void LoadList()
        {
            _scales = ComCall.GetList();
            ScaleGrid.ItemsSource = _scales;
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            AddEntry dialog = new AddEntry(this, "", null, "");
            if (dialog.ShowDialog() != true) return;
            string address = dialog.InterfaceScale;
            ComCall.InsertScale(address, dialog.NameScale);
            // The terminal joins the rows shown, as SetOnline adds one, so the others keep their
            // search results and unsaved ticks; a listed address updates its own row.
            Scale added = _scales.FirstOrDefault(s => s.Interface == address);
            if (added == null)
            {
                added = new Scale(address, dialog.NameScale, false, null, false, 0);
                _scales.Add(added);
            }
            else
            {
                added.Description = dialog.NameScale;
                // Description raises no change notification, so the rows are redrawn.
                ScaleGrid.CancelEdit(DataGridEditingUnit.Row);
                ScaleGrid.Items.Refresh();
            }
            added.Serial = dialog.SerialScale;
        }

        private void EditClick(object sender, RoutedEventArgs e)
        {
            Scale scale = Current;
            if (scale == null) return;
            // A double-click may have opened a cell, and with it its row, for editing; the dialog
            // takes over instead, and the redraw below is refused while any edit is open.
            ScaleGrid.CancelEdit(DataGridEditingUnit.Row);
            AddEntry dialog = new AddEntry(this, scale.Description, scale.Serial, scale.Interface);
            if (dialog.ShowDialog() != true) return;
            scale.Interface = dialog.InterfaceScale;
            scale.Description = dialog.NameScale;
            scale.Serial = dialog.SerialScale;
            // Description raises no change notification, so the rows are redrawn.
            ScaleGrid.Items.Refresh();
        }

        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            Scale scale = Current;
            if (scale == null) return;
            try
            {
                ComCall.DeleteScale(scale.Interface);
                _scales.Remove(scale);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "DeleteScale " + scale.Interface);
                MessageBox.Show(this, "Не удалось удалить терминал!", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private async void SearchClick(object sender, RoutedEventArgs e)
        {
            SearchButton.IsEnabled = false;
            foreach (Scale scale in _scales)
            {
                scale.Online = false;
            }
            Link.ScanComPorts(Link.GetComList(), (port, serial) => Dispatcher.Invoke(() => SetOnline(port, serial)));
            // The request goes out from every local address on the side of the broadcast address:
            // the network ones normally, loopback when it points at a terminal on this machine.
            bool loopback = IPAddress.IsLoopback(IPAddress.Parse(Settings.Default.BroadcastAddress));
            IEnumerable<IPAddress> addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork && IPAddress.IsLoopback(a) == loopback);
            await Task.WhenAll(addresses.Select(address => Task.Run(() =>
            {
                try
                {
                    Link.ScanUdp(address, (ip, serial, isOnline) => Dispatcher.Invoke(() => SetOnline(ip, serial)));
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex, "ScanUdp " + address);
                }
            })));
            SearchButton.IsEnabled = true;
        }

        /// <summary>
        /// A terminal answered: a listed one goes online with its serial, an unlisted one is added.
        /// </summary>
        private void SetOnline(string scaleInterface, uint serial)
        {
            Scale scale = _scales.FirstOrDefault(s => s.Interface == scaleInterface);
            if (scale == null)
            {
                ComCall.InsertScale(scaleInterface, string.Empty);
                scale = new Scale(scaleInterface, string.Empty, true, null, false, serial);
                _scales.Add(scale);
            }
            scale.Online = true;
            scale.Serial = serial;
        }

        private async void TestClick(object sender, RoutedEventArgs e)
        {
            Scale scale = Current;
            if (scale == null) return;
            TestButton.IsEnabled = false;
            bool online = false;
            uint serial = 0;
            if (scale.InterfaceIsCom())
            {
                string port = scale.Interface;
                serial = await Task.Run(() => Link.TestConnectionCom(port));
                online = serial != 0;
            }
            else if (scale.InterfaceIsIp())
            {
                IPEndPoint endPoint = new IPEndPoint(scale.InterfaceIp, scale.InterfacePort);
                await Task.Run(() => Link.TestConnectionUdp(IPAddress.Any, endPoint, (ip, s, isOnline) =>
                {
                    online = isOnline;
                    serial = s;
                }));
            }
            scale.Online = online;
            if (online)
            {
                scale.Serial = serial;
            }
            TestButton.IsEnabled = true;
        }

        private void SaveSelectionClick(object sender, RoutedEventArgs e)
        {
            ComCall.SendSelectionIntoScale(_scales.Where(s => s.Selected).Select(s => s.Interface).ToList());
        }
    }
}
