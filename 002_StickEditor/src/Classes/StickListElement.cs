using System;
using System.ComponentModel;
using StickEditor.Data;

namespace StickEditor.Classes
{
    /// <summary>
    /// Header of a template as a row of the PRO screen's list. Setting the name or height writes
    /// it to the database; UpdateHeader reads both back after the editor has closed.
    /// </summary>
    public class StickListElement : INotifyPropertyChanged
    {
        private string _descriptiont;
        private int _height;

        /// <param name="id">template id; -1 = not stored yet</param>
        public StickListElement(string description, int height, int id)
        {
            _descriptiont = description;
            _height = height;
            Id = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler StickDescriptionChanged;
        public event EventHandler SticHeightChanged;

        public int Id { get; set; }

        /// <summary>
        /// Number shown in the list.
        /// </summary>
        public int TerminalId { get; set; }

        public string Descriptiont
        {
            get => _descriptiont;
            set
            {
                if (value == _descriptiont) return;
                DataLayer.Instance.StickUpdateName(Id, value);
                SetDescriptiont(value);
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                if (value == _height) return;
                DataLayer.Instance.StickUpdateHeight(Id, value.ToString());
                SetHeight(value);
            }
        }

        /// <summary>
        /// Reads the name and height from the database and tells of those that changed.
        /// </summary>
        public void UpdateHeader()
        {
            var stick = DataLayer.Instance.StickGet(Id);
            if (stick.Descriptiont != _descriptiont)
            {
                SetDescriptiont(stick.Descriptiont);
            }
            if (stick.Height != _height)
            {
                SetHeight(stick.Height);
            }
        }

        private void SetDescriptiont(string value)
        {
            _descriptiont = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Descriptiont)));
            StickDescriptionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetHeight(int value)
        {
            _height = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Height)));
            SticHeightChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
