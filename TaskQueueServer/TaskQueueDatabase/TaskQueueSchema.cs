#pragma warning disable 1591

namespace TaskQueueDatabase {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volumizer-init-type", Namespace="trophy")]
    public class volumizerinittype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerinittypeSourceDirectory sourceDirectoryField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<volumizerinittypeProjection> projectionsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private bool objectReconsField;
        
        public volumizerinittype() {
            if ((this.projectionsField == null)) {
                this.projectionsField = new System.Collections.Generic.List<volumizerinittypeProjection>();
            }
            if ((this.sourceDirectoryField == null)) {
                this.sourceDirectoryField = new volumizerinittypeSourceDirectory();
            }
        }
        
        public volumizerinittypeSourceDirectory SourceDirectory {
            get {
                return this.sourceDirectoryField;
            }
            set {
                this.sourceDirectoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Projection", IsNullable=false)]
        public System.Collections.Generic.List<volumizerinittypeProjection> Projections {
            get {
                return this.projectionsField;
            }
            set {
                this.projectionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ObjectRecons {
            get {
                return this.objectReconsField;
            }
            set {
                this.objectReconsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class volumizerinittypeSourceDirectory {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string pathField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class volumizerinittypeProjection {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string fileNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="registration-type", Namespace="trophy")]
    public class registrationtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private registrationinputtype modelsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public registrationtype() {
            if ((this.modelsField == null)) {
                this.modelsField = new registrationinputtype();
            }
        }
        
        public registrationinputtype Models {
            get {
                return this.modelsField;
            }
            set {
                this.modelsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="registration-input-type", Namespace="trophy")]
    public class registrationinputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<taskqueuemodel> modelField;
        
        public registrationinputtype() {
            if ((this.modelField == null)) {
                this.modelField = new System.Collections.Generic.List<taskqueuemodel>();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Model")]
        public System.Collections.Generic.List<taskqueuemodel> Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volume-input-directory", Namespace="trophy")]
    public class volumeinputdirectory {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string pathField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volume-input-task", Namespace="trophy")]
    public class volumeinputtask {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="segmentation-type", Namespace="trophy")]
    public class segmentationtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private segmentationinputtype volumesField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public segmentationtype() {
            if ((this.volumesField == null)) {
                this.volumesField = new segmentationinputtype();
            }
        }
        
        public segmentationinputtype Volumes {
            get {
                return this.volumesField;
            }
            set {
                this.volumesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="segmentation-input-type", Namespace="trophy")]
    public class segmentationinputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumeinputtype volumeField;
        
        public segmentationinputtype() {
            if ((this.volumeField == null)) {
                this.volumeField = new volumeinputtype();
            }
        }
        
        public volumeinputtype Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="stitcher-type", Namespace="trophy")]
    public class stitchertype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private stitcherinputtype volumesField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public stitchertype() {
            if ((this.volumesField == null)) {
                this.volumesField = new stitcherinputtype();
            }
        }
        
        public stitcherinputtype Volumes {
            get {
                return this.volumesField;
            }
            set {
                this.volumesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="stitcher-input-type", Namespace="trophy")]
    public class stitcherinputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<volumeinputtype> volumeField;
        
        public stitcherinputtype() {
            if ((this.volumeField == null)) {
                this.volumeField = new System.Collections.Generic.List<volumeinputtype>();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Volume")]
        public System.Collections.Generic.List<volumeinputtype> Volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="plugin-output-type", Namespace="trophy")]
    public class pluginoutputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string fullNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FullName {
            get {
                return this.fullNameField;
            }
            set {
                this.fullNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="plugin-input-type_deprecated", Namespace="trophy")]
    public class plugininputtype_deprecated {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private plugininputtype_deprecatedOutputPath outputPathField;
        
        public plugininputtype_deprecated() {
            if ((this.outputPathField == null)) {
                this.outputPathField = new plugininputtype_deprecatedOutputPath();
            }
        }
        
        public plugininputtype_deprecatedOutputPath OutputPath {
            get {
                return this.outputPathField;
            }
            set {
                this.outputPathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class plugininputtype_deprecatedOutputPath {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string pathField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeErrorTable {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<tabletypeErrorTableErrors> errorsField;
        
        public tabletypeErrorTable() {
            if ((this.errorsField == null)) {
                this.errorsField = new System.Collections.Generic.List<tabletypeErrorTableErrors>();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Errors")]
        public System.Collections.Generic.List<tabletypeErrorTableErrors> Errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeErrorTableErrors {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeErrorTableErrorsMessage messageField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        public tabletypeErrorTableErrors() {
            if ((this.messageField == null)) {
                this.messageField = new tabletypeErrorTableErrorsMessage();
            }
        }
        
        public tabletypeErrorTableErrorsMessage Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeErrorTableErrorsMessage {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string valueField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private int errorCodeField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ErrorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationPatient {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationPatientName nameField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private object familyField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationPatientSex sexField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string birthDayField;
        
        public tabletypeInfoTableInfoDicomInformationPatient() {
            if ((this.sexField == null)) {
                this.sexField = new tabletypeInfoTableInfoDicomInformationPatientSex();
            }
            if ((this.nameField == null)) {
                this.nameField = new tabletypeInfoTableInfoDicomInformationPatientName();
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationPatientName Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public object Family {
            get {
                return this.familyField;
            }
            set {
                this.familyField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationPatientSex Sex {
            get {
                return this.sexField;
            }
            set {
                this.sexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BirthDay {
            get {
                return this.birthDayField;
            }
            set {
                this.birthDayField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationPatientName {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string familyField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string givenField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string middleField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string suffixField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string prefixField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Family {
            get {
                return this.familyField;
            }
            set {
                this.familyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Given {
            get {
                return this.givenField;
            }
            set {
                this.givenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Middle {
            get {
                return this.middleField;
            }
            set {
                this.middleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Suffix {
            get {
                return this.suffixField;
            }
            set {
                this.suffixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Prefix {
            get {
                return this.prefixField;
            }
            set {
                this.prefixField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationPatientSex {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string valueField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string meaningField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Meaning {
            get {
                return this.meaningField;
            }
            set {
                this.meaningField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationStudy {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.DateTime dateField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationSeries {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationSeriesNumber numberField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationSeriesModality modalityField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.DateTime dateField;
        
        public tabletypeInfoTableInfoDicomInformationSeries() {
            if ((this.modalityField == null)) {
                this.modalityField = new tabletypeInfoTableInfoDicomInformationSeriesModality();
            }
            if ((this.numberField == null)) {
                this.numberField = new tabletypeInfoTableInfoDicomInformationSeriesNumber();
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationSeriesNumber Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationSeriesModality Modality {
            get {
                return this.modalityField;
            }
            set {
                this.modalityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationSeriesNumber {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private byte valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationSeriesModality {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string valueField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string meaningField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Meaning {
            get {
                return this.meaningField;
            }
            set {
                this.meaningField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationEquipement {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string modelNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModelName {
            get {
                return this.modelNameField;
            }
            set {
                this.modelNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationInstance {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceNumber numberField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceClass classField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceTransfersyntax transfersyntaxField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImage imageField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.DateTime dateField;
        
        public tabletypeInfoTableInfoDicomInformationInstance() {
            if ((this.imageField == null)) {
                this.imageField = new tabletypeInfoTableInfoDicomInformationInstanceImage();
            }
            if ((this.transfersyntaxField == null)) {
                this.transfersyntaxField = new tabletypeInfoTableInfoDicomInformationInstanceTransfersyntax();
            }
            if ((this.classField == null)) {
                this.classField = new tabletypeInfoTableInfoDicomInformationInstanceClass();
            }
            if ((this.numberField == null)) {
                this.numberField = new tabletypeInfoTableInfoDicomInformationInstanceNumber();
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceNumber Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceClass Class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceTransfersyntax Transfersyntax {
            get {
                return this.transfersyntaxField;
            }
            set {
                this.transfersyntaxField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImage Image {
            get {
                return this.imageField;
            }
            set {
                this.imageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Uid {
            get {
                return this.uidField;
            }
            set {
                this.uidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationInstanceNumber {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private ushort valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationInstanceClass {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string valueField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string meaningField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Meaning {
            get {
                return this.meaningField;
            }
            set {
                this.meaningField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationInstanceTransfersyntax {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string valueField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string meaningField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Meaning {
            get {
                return this.meaningField;
            }
            set {
                this.meaningField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformationInstanceImage {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImageNumberOfFrames numberOfFramesField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImageSamplesPerPixel samplesPerPixelField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImageRows rowsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImageColumns columnsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstanceImageBitsStored bitsStoredField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string photometricInterpretationField;
        
        public tabletypeInfoTableInfoDicomInformationInstanceImage() {
            if ((this.bitsStoredField == null)) {
                this.bitsStoredField = new tabletypeInfoTableInfoDicomInformationInstanceImageBitsStored();
            }
            if ((this.columnsField == null)) {
                this.columnsField = new tabletypeInfoTableInfoDicomInformationInstanceImageColumns();
            }
            if ((this.rowsField == null)) {
                this.rowsField = new tabletypeInfoTableInfoDicomInformationInstanceImageRows();
            }
            if ((this.samplesPerPixelField == null)) {
                this.samplesPerPixelField = new tabletypeInfoTableInfoDicomInformationInstanceImageSamplesPerPixel();
            }
            if ((this.numberOfFramesField == null)) {
                this.numberOfFramesField = new tabletypeInfoTableInfoDicomInformationInstanceImageNumberOfFrames();
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImageNumberOfFrames NumberOfFrames {
            get {
                return this.numberOfFramesField;
            }
            set {
                this.numberOfFramesField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImageSamplesPerPixel SamplesPerPixel {
            get {
                return this.samplesPerPixelField;
            }
            set {
                this.samplesPerPixelField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImageRows Rows {
            get {
                return this.rowsField;
            }
            set {
                this.rowsField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImageColumns Columns {
            get {
                return this.columnsField;
            }
            set {
                this.columnsField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstanceImageBitsStored BitsStored {
            get {
                return this.bitsStoredField;
            }
            set {
                this.bitsStoredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PhotometricInterpretation {
            get {
                return this.photometricInterpretationField;
            }
            set {
                this.photometricInterpretationField = value;
            }
        }
    }
}

#pragma warning restore 1591
