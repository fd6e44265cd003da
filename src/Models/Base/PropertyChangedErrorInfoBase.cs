/*
 * Adds IDataErrorInfo validation on top of PropertyChangedBase, with one message stored per
 * property name. The class subscribes to its own PropertyChanged event, so the overridable
 * Validate reruns after every notification. When notifications are suppressed, validation is
 * suppressed as well. Derived classes fill and clear messages with SetError and ClearError, and
 * must raise HasErrorChanged themselves through OnHasErrorChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace ExcelDiffTool.Models.Base
{
    [Serializable]
    public abstract class PropertyChangedErrorInfoBase : PropertyChangedBase, IDataErrorInfo
    {

        /// <summary>
        /// True as soon as any property has a stored message, including an empty one.
        /// </summary>
        [XmlIgnore]
        public bool HasError { get => _errors.Count > 0; }
        public bool NoError { get => !HasError; }
        /// <summary>
        /// Keyed by property name. A property can hold only one message, and the latest SetError
        /// replaces the previous one.
        /// </summary>
        Dictionary<string, string> _errors = new Dictionary<string, string>();
        public PropertyChangedErrorInfoBase() : base()
        {
            // Validate then runs once here and again after each property notification.
            this.PropertyChanged += PropertyChangedErrorInfoBase_PropertyChanged;
            Validate();
        }

        private void PropertyChangedErrorInfoBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Does nothing here; derived classes override it to call SetError and ClearError.
        /// </summary>
        public virtual void Validate()
        {

        }

        /// <summary>
        /// SetError and ClearError never raise this event. Only OnHasErrorChanged does.
        /// </summary>
        public event Action<bool> HasErrorChanged;

        protected void OnHasErrorChanged(bool hasError)
        {
            HasErrorChanged?.Invoke(hasError);
        }

        /// <summary>
        /// Set Error
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="error"></param>
        protected void SetError(string propertyName, string error)
        {
            // The indexer assignment adds or overwrites without throwing on an existing key.
            _errors[propertyName] = error;
        }

        protected void SetError(string propertyName, string format, params object[] args)
        {
            // For example, SetError("Count", "{0} must be below {1}", 0, 10) stores "0 must be
            // below 10".
            SetError(propertyName, string.Format(format, args));
        }

        protected void SetError2(string propertyName, string format, params object[] args)
        {
            SetError(propertyName, string.Format(format, args));
        }

        /// <summary>
        /// Clear Error
        /// </summary>
        /// <param name="propertyName"></param>
        public void ClearError(string propertyName)
        {
            // Clearing a name with no stored message does nothing. A null name throws, because
            // Dictionary rejects null keys.
            if (!_errors.ContainsKey(propertyName)) return;
            _errors.Remove(propertyName);
        }

        public void ClearErrorAll()
        {
            _errors.Clear();
        }

        /// <summary>
        /// Get Error Message from Property Name
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected string GetError(string propertyName)
        {
            string error = null;
            // TryGetValue leaves error null when the name has no entry, so callers get null rather
            // than an exception.
            _errors.TryGetValue(propertyName, out error);
            return error;
        }

        protected string[] GetErrorPropertyNames()
        {
            return _errors.Keys.ToArray();
        }

        /// <summary>
        /// Each message is followed by a line break. The result is an empty string when there are
        /// no errors.
        /// </summary>
        public string Error
        {
            get
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string propertyName in _errors.Keys)
                {
                    stringBuilder.AppendLine(this[propertyName]);
                }
                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Returns null for properties without a message, which binding consumers of IDataErrorInfo
        /// read as valid.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string error = null;
                _errors.TryGetValue(propertyName, out error);
                return error;
            }
        }


    }
}
