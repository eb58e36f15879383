namespace Domination.AutoGen {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class cam {
        
        private url[] urlsField;
        
        private url[] urls2Field;
        
        private camPTZBehavior pTZBehaviorField;
        
        private string номерField;
        
        private string названиеField;
        
        private string mediaTypeField;
        
        private string serverVersion16Field;
        
        private string uRLField;
        
        private string uRL2Field;
        
        private string portRTSPField;
        
        private string iPPTZField;
        
        private string serverVersion17Field;
        
        private string portHTTPField;
        
        private string serverVersion18Field;
        
        private string serverVersion19Field;
        
        private string serverVersion20Field;
        
        private string звукField;
        
        private string mediaTypeMJPEGField;
        
        private string uRLMJPEGField;
        
        private string maxInPinsField;
        
        private string maxOutPinsField;
        
        private string uRLFixedField;
        
        private string portOnvifField;
        
        private string autonymField;
        
        private string rtspTransport;

        private string isAnalytic;

        private string onvifEventsUrl;

        private string audioSender;

        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("url", IsNullable=false)]
        public url[] urls {
            get {
                return this.urlsField;
            }
            set {
                this.urlsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("url", IsNullable=false)]
        public url[] urls2 {
            get {
                return this.urls2Field;
            }
            set {
                this.urls2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public camPTZBehavior PTZBehavior {
            get {
                return this.pTZBehaviorField;
            }
            set {
                this.pTZBehaviorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Номер {
            get {
                return this.номерField;
            }
            set {
                this.номерField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Название {
            get {
                return this.названиеField;
            }
            set {
                this.названиеField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MediaType {
            get {
                return this.mediaTypeField;
            }
            set {
                this.mediaTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServerVersion16 {
            get {
                return this.serverVersion16Field;
            }
            set {
                this.serverVersion16Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string URL2 {
            get {
                return this.uRL2Field;
            }
            set {
                this.uRL2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PortRTSP {
            get {
                return this.portRTSPField;
            }
            set {
                this.portRTSPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IPPTZ {
            get {
                return this.iPPTZField;
            }
            set {
                this.iPPTZField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServerVersion17 {
            get {
                return this.serverVersion17Field;
            }
            set {
                this.serverVersion17Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PortHTTP {
            get {
                return this.portHTTPField;
            }
            set {
                this.portHTTPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServerVersion18 {
            get {
                return this.serverVersion18Field;
            }
            set {
                this.serverVersion18Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServerVersion19 {
            get {
                return this.serverVersion19Field;
            }
            set {
                this.serverVersion19Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ServerVersion20 {
            get {
                return this.serverVersion20Field;
            }
            set {
                this.serverVersion20Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Звук {
            get {
                return this.звукField;
            }
            set {
                this.звукField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MediaTypeMJPEG {
            get {
                return this.mediaTypeMJPEGField;
            }
            set {
                this.mediaTypeMJPEGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string URLMJPEG {
            get {
                return this.uRLMJPEGField;
            }
            set {
                this.uRLMJPEGField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxInPins {
            get {
                return this.maxInPinsField;
            }
            set {
                this.maxInPinsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MaxOutPins {
            get {
                return this.maxOutPinsField;
            }
            set {
                this.maxOutPinsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string URLFixed {
            get {
                return this.uRLFixedField;
            }
            set {
                this.uRLFixedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PortOnVif {
            get {
                return this.portOnvifField;
            }
            set {
                this.portOnvifField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Autonym {
            get {
                return this.autonymField;
            }
            set {
                this.autonymField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RTSPTransport {
            get {
                return this.rtspTransport;
            }
            set {
                this.rtspTransport = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string IsAnalytic {
            get {
                return this.isAnalytic;
            }
            set {
                this.isAnalytic = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OnvifEventsUrl {
            get {
                return this.onvifEventsUrl;
            }
            set {
                this.onvifEventsUrl = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AudioSender {
            get {
                return this.audioSender;
            }
            set {
                this.audioSender = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class url {
        
        private string valueField;
        
        private string descField;
        
        private string звукField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Звук {
            get {
                return this.звукField;
            }
            set {
                this.звукField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class camPTZBehavior {
        
        private camPTZBehaviorSpeeds zoomSpeedsField;
        
        private camPTZBehaviorSpeeds panTiltSpeedsField;
        
        private camPTZBehaviorSpeeds focusSpeedsField;
        
        private camPTZBehaviorContinuesPTZ continuesPTZField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public camPTZBehaviorSpeeds ZoomSpeeds {
            get {
                return this.zoomSpeedsField;
            }
            set {
                this.zoomSpeedsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public camPTZBehaviorSpeeds PanTiltSpeeds {
            get {
                return this.panTiltSpeedsField;
            }
            set {
                this.panTiltSpeedsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public camPTZBehaviorSpeeds FocusSpeeds {
            get {
                return this.focusSpeedsField;
            }
            set {
                this.focusSpeedsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public camPTZBehaviorContinuesPTZ ContinuesPTZ {
            get {
                return this.continuesPTZField;
            }
            set {
                this.continuesPTZField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class camPTZBehaviorSpeeds {
        
        private string valueField;
        
        private string intervalField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string interval {
            get {
                return this.intervalField;
            }
            set {
                this.intervalField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class camPTZBehaviorContinuesPTZ {
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class ipcams {
        
        private cam[] typesField;
        
        private ipcamsBrand[] modelsField;
        
        private ipcamsTranslation[] oldModelsField;
        
        private string verField;
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("cam", IsNullable=false)]
        public cam[] types {
            get {
                return this.typesField;
            }
            set {
                this.typesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("brand", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public ipcamsBrand[] models {
            get {
                return this.modelsField;
            }
            set {
                this.modelsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Translation", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public ipcamsTranslation[] OldModels {
            get {
                return this.oldModelsField;
            }
            set {
                this.oldModelsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ver {
            get {
                return this.verField;
            }
            set {
                this.verField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ipcamsBrand {
        
        private cam[] camField;
        
        private string названиеField;
        
        [System.Xml.Serialization.XmlElementAttribute("cam")]
        public cam[] cam {
            get {
                return this.camField;
            }
            set {
                this.camField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Название {
            get {
                return this.названиеField;
            }
            set {
                this.названиеField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class ipcamsTranslation {
        
        private string oldIndexField;
        
        private string newIndexField;
        
        private string brandField;
        
        private string modelField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OldIndex {
            get {
                return this.oldIndexField;
            }
            set {
                this.oldIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NewIndex {
            get {
                return this.newIndexField;
            }
            set {
                this.newIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class NewDataSet {
        
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("cam", typeof(cam))]
        [System.Xml.Serialization.XmlElementAttribute("ipcams", typeof(ipcams))]
        [System.Xml.Serialization.XmlElementAttribute("url", typeof(url))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
