/*
 * Serializes every access to the stored scale list, kept through TerminalMassaK's DeviceClass,
 * behind one static lock. Each method makes a fresh DeviceClass, sets its Connection (the scale
 * interface string) and other fields, then calls Add or Delete. Listing walks the records with
 * GetFirst and GetNext while they return 0. GetList turns records into Scale objects, and Scale's
 * setters call back into UpdateDescription and UpdateInterface to persist edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TerminalMassaK;
using SearchDrv;
// ReSharper disable InconsistentNaming

namespace SearchDrv
{
    public static class ComCall
    {
        /// <summary>
        /// Shared by all methods; DeviceClass records are read and written only while it is held.
        /// </summary>
        private static object _lockObj = new object();

        public static void SendSelectionIntoScale(List<string> selectedList)
        {
            lock (_lockObj)
            {
                DeviceClass deviceClass = new DeviceClass();
                int firstStatus = deviceClass.GetFirst();
                // Status 0 means a current record exists; any other value ends the walk.
                while (firstStatus == 0)
                {
                    if (firstStatus == 0)
                    {
                        // Every record is rewritten with Mark 1 when its connection is in
                        // selectedList and 0 otherwise, so the stored marks match the list
                        // exactly.
                        deviceClass.Mark = (selectedList.Contains(deviceClass.Connection)) ? 1 : 0;
                        deviceClass.Add();
                    }
                    firstStatus = deviceClass.GetNext();
                }
            }
        }

        public static void UpdateDescription(string scaleInterface, string description)
        {
            lock (_lockObj)
            {
                DeviceClass deviceClass = new DeviceClass
                {
                    Connection = scaleInterface,
                    Name = description
                };
                deviceClass.Add();
            }
        }

        public static void UpdateInterface(string scaleInterfaceOld, string scaleInterfaceNew, string description,
            bool selected)
        {
            lock (_lockObj)
            {
                DeviceClass deviceClass = new DeviceClass();
                // The record under the old connection is removed first, and a failed delete is
                // ignored so the new record is still written. A null or empty old value skips the
                // delete.
                if (!string.IsNullOrEmpty(scaleInterfaceOld))
                {
                    deviceClass.Connection = scaleInterfaceOld;
                    try
                    {
                        deviceClass.Delete();
                    }
                    catch
                    {
                    }
                }

                deviceClass.Connection = scaleInterfaceNew;
                deviceClass.Name = description;
                deviceClass.Mark = (selected) ? 1 : 0;
                deviceClass.Add();
            }
        }

        public static void InsertScale(string scaleInterface, string description)
        {
            lock (_lockObj)
            {
                DeviceClass deviceClass = new DeviceClass
                {
                    Connection = scaleInterface,
                    Name = description,
                    Mark = 0
                };
                deviceClass.Add();
            }
        }

        public static ObservableCollection<Scale> GetList()
        {
            lock (_lockObj)
            {
                DeviceClass deviceClass = new DeviceClass();
                var list = new ObservableCollection<Scale>();
                int firstStatus = deviceClass.GetFirst();
                while (firstStatus == 0)
                {
                    if (firstStatus == 0)
                    {
                        // Years before 1900 are treated as no update date and become null; Mark 1
                        // maps to selected, and every scale starts offline.
                        var item = new Scale(deviceClass.Connection, deviceClass.Name,
                            false, (deviceClass.LastUpdate.Year >= 1900) ? deviceClass.LastUpdate : (DateTime?) null,
                            (deviceClass.Mark == 1), (uint) deviceClass.ID);
                        list.Add(item);
                    }
                    firstStatus = deviceClass.GetNext();
                }

                return list;
            }
        }

        public static void DeleteScale(string scaleInterface)
        {
            lock (_lockObj)
            {
                // A null interface becomes the empty string before the delete.
                DeviceClass deviceClass = new DeviceClass
                {
                    Connection = scaleInterface ?? string.Empty
                };
                deviceClass.Delete();
            }
        }
    }
}
