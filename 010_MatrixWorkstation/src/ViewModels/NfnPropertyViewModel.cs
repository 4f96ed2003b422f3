/*
 * Wraps one property for display. Values holds the property's text followed by its values, so the
 * first entry serves as the name and the last as the editable value. Editing requires both UL
 * control and a model marked editable.
 */
using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnPropertyViewModel
    {
        public NfnPropertyViewModel(NfnProperty model, NfnDataObjectViewModel nfnObject, bool hasUlControl)
        {
            Model = model;
            NfnObject = nfnObject;
            HasUlControl = hasUlControl;
            Values = new List<string>
            {
                Model.Text
            };
            Values.AddRange(Model.Values);
        }

        private NfnProperty Model { get; }

        internal NfnDataObjectViewModel NfnObject { get; }

        private bool HasUlControl { get; }

        public List<string> Values { get; }

        public string Name => Values[0];

        /// <summary>
        /// When the model has no values, this returns the same string as Name.
        /// </summary>
        public string EditableValue => Values[Values.Count - 1];

        public bool IsHeader => Model.IsHeader;

        public bool IsEditable => HasUlControl && Model.IsEditable;

        public int MaxLength => Model.MaxLength;

        public string UpdateId => Model.UpdateId;
    }
}
