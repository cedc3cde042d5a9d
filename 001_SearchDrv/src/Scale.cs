/*
 * Represents one configured scale for data binding: its interface (a COM port name or an ipv4:port
 * string), description, serial, selection and online state. Setting Description or Interface
 * writes through to storage via ComCall before the field changes, while Selected, Serial and
 * Online only raise PropertyChanged. ComValid and IpValid define which interface strings are
 * accepted, both here and in the entry dialog. The IDataErrorInfo indexer reports an invalid
 * Interface to bound views.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

// ReSharper disable InconsistentNaming

namespace SearchDrv
{
    public class Scale : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _interface;
        private uint _serial;
        private bool _online;
        private bool _selected;
        private string _description;
        /// <summary>
        /// Only the shape is checked by this pattern; address and port ranges are checked in
        /// IpValid.
        /// </summary>
        private static string _ipPattern = @"^[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}:[0-9]{1,5}$";
        private static string _comPattern = @"^COM[0-9]{1,3}$";

        public event PropertyChangedEventHandler PropertyChanged;

        public Scale()
        {
        }

        public Scale(string netInterface, string description, bool isOnline, DateTime? lastUpdateDate, bool isSelected, uint serial)
        {
            // Fields are set directly so that building a Scale from stored records does not write
            // back to storage; Selected goes through its setter, which only raises
            // PropertyChanged.
            _interface = netInterface;
            _description = description;
            _online = isOnline;
            LastUpdateDate = lastUpdateDate;
            Selected = isSelected;
            _serial = serial;
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description == value) return;
                // Storage is updated before the field, so if UpdateDescription throws, the old
                // description stays.
                ComCall.UpdateDescription(_interface, value);
                _description = value;
            }
        }

        public DateTime? LastUpdateDate
        {
            get;
            set;
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public string Interface
        {
            get
            {
                return _interface;
            }
            set
            {
                if (_interface == value) return;

                if (IpValid(value))
                {
                    var s = value.Split(':');
                    var ip = string.Join(".", s[0].Split('.').Select(int.Parse));
                    value = ip + ":" + Convert.ToInt32(s[1]);
                }

                // The record under the old interface is replaced by one under the new value,
                // carrying the current description and selection. A null old value, as on a
                // default-constructed Scale, only adds.
                ComCall.UpdateInterface(_interface, value, Description, Selected);
                _interface = value;
                OnPropertyChanged("Interface");
            }
        }

        public uint Serial
        {
            get
            {
                return _serial;
            }
            set
            {
                if (_serial == value) return;
                _serial = value;
                OnPropertyChanged("Serial");
            }
        }

        public bool Online
        {
            get
            {
                return _online;
            }
            set
            {
                _online = value;
                OnPropertyChanged("Online");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public bool InterfaceValid()
        {
            return InterfaceIsIp() || InterfaceIsCom();
        }

        public bool InterfaceIsCom()
        {
            return ComValid(Interface);
        }

        public static bool ComValid(string connectionInterface)
        {
            if (connectionInterface == null) return false;
            // Matching is case-sensitive, so com3 fails, and a matched number must be 1 to 255, so
            // COM0 and COM256 are rejected.
            var r = new Regex(_comPattern.ToUpper());
            var m = r.Match(connectionInterface);
            if (!m.Success) return false;
            uint.TryParse(connectionInterface.ToUpper().Replace("COM", ""), out var comNum);
            return (comNum > 0) && (comNum < 256);
        }

        public bool InterfaceIsIp()
        {
            return IpValid(Interface);
        }

        public static bool IpValid(string connectionInterface)
        {
            if (connectionInterface == null) return false;
            var r = new Regex(_ipPattern);
            var m = r.Match(connectionInterface);
            if (!m.Success) return false;
            var separators = new[] { ':' };
            var s = connectionInterface.Split(separators);
            if (s.Count() != 2) return false;
            if (!IPAddress.TryParse(s[0], out _)) return false;
            int.TryParse(s[1], out var port);
            return (port > 0) && (port < 0x10000);
        }

        // Валидация ввода
        public string this[string columnName]
        {
            // Only Interface is validated and null means valid; asking for any other column throws
            // ArgumentException.
            get
            {
                string result = null;
                switch (columnName)
                {
                    case "Interface":
                        if (!InterfaceValid())
                        {
                            result = "Некорректное значение";
                        }
                        break;
                    default:
                        throw new System.ArgumentException("Unrecognized property: " + columnName);
                }
                return result;
            }
        }

        public string Error
        {
            get; private set;
        }

        public int InterfacePort
        {
            get
            {
                // Returns 0 when there is no colon, as for COM3, or when the part after it is not
                // a number.
                var interfacePort = 0;
                var s = _interface.Split(':');
                if (s.Length > 1)
                {
                    int.TryParse(s[1], out interfacePort);
                }
                return interfacePort;
            }
        }

        public IPAddress InterfaceIp
        {
            get
            {
                // Yields null for a COM interface or any text that is not an address.
                IPAddress.TryParse(_interface.Split(':')[0], out var interfaceIp);
                return interfaceIp;
            }
        }
    }
}
