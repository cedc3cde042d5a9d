using System;
using System.Collections.Generic;
using System.Linq;

namespace StickEditor.Classes
{
    /// <summary>
    /// A label template with its elements. Two templates are equal when their headers and their
    /// elements, in order, are equal; the editor asks to save when they are not.
    /// </summary>
    public class Stick
    {
        public int Id { get; set; }
        public string Descriptiont { get; set; }
        /// <summary>
        /// Height in label units; 0 when no template was found.
        /// </summary>
        public int Height { get; set; }
        public List<LabelElement> Elements { get; } = new List<LabelElement>();

        public override bool Equals(object obj)
        {
            return obj is Stick other && Id == other.Id && Descriptiont == other.Descriptiont &&
                   Height == other.Height && Elements.SequenceEqual(other.Elements);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Id, Descriptiont, Height, Elements.Count);
        }
    }
}
