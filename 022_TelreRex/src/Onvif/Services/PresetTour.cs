namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class PresetTour {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Status")]
        public PTZPresetTourStatus Status { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AutoStart")]
        public bool AutoStart { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("StartingCondition")]
        public PTZPresetTourStartingCondition StartingCondition { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TourSpot")]
        public PTZPresetTourSpot[] TourSpot { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string token { get; set; }
        
        /// <summary>
        /// A deep copy, made by writing the value to XML and reading it back.
        /// </summary>
        public PresetTour Clone() {
            return global::Onvif.SoapSerializator.Clone(this);
        }
        
        /// <summary>
        /// Two tours are equal when they write the same XML.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is PresetTour other && global::Onvif.SoapSerializator.Serialize(this) == global::Onvif.SoapSerializator.Serialize(other);
        }
        
        public override int GetHashCode() {
            return token?.GetHashCode() ?? 0;
        }
    }
}
