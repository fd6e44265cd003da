/*
 * Base for observable model objects: raises PropertyChanged unless notifications are switched off,
 * and clones by an XML round trip. Turning the suppression flag on raises nothing, because the
 * flag is already set when OnPropertyChanged checks it. Turning it off does raise a notification
 * for DisablePropertyChangedFlag.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ExcelDiffTool.Models.Base
{
    [Serializable]
    public class PropertyChangedBase : INotifyPropertyChanged,ICloneable
    {
        bool _DisablePropertyChangedFlag = false;
        
        /// <summary>
        /// The field target applies NonSerialized to the event's backing field, so subscribers are
        /// not carried into binary serialization.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        
        
        /// <summary>
        /// Excluded from XML, so an object made by Clone starts with notifications enabled whatever
        /// the source had.
        /// </summary>
        [XmlIgnore]
        public bool DisablePropertyChangedFlag
        {
            get
            {
                return _DisablePropertyChangedFlag;
            }

            set
            {
                if(_DisablePropertyChangedFlag != value)
                {
                    _DisablePropertyChangedFlag = value;
                    OnPropertyChanged(nameof(DisablePropertyChangedFlag));
                }
            }
        }
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // While suppressed, no handler runs, including handlers attached by derived classes.
            if (_DisablePropertyChangedFlag) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clone instance
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                // The serializer is built for the runtime type, so public read/write members of
                // derived classes are copied too.
                System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(this.GetType());
                
                formatter.Serialize(stream, this);
                // The stream must be rewound, or Deserialize would start reading at the end of the
                // written data.
                stream.Position = 0;

                return formatter.Deserialize(stream);
            }
        }
    }
}
