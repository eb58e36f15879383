namespace Onvif.Services {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class Date {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Year")]
        public int Year { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Month")]
        public int Month { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Day")]
        public int Day { get; set; }
    }
}
