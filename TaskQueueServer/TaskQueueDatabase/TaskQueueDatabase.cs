namespace TaskQueueDatabase {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volume-input-type", Namespace="trophy")]
    public class volumeinputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private object itemField;
        
        public bool IsInputDirectory {
            get {
                return (this.Item is volumeinputdirectory);
            }
        }
        
        public volumeinputdirectory InputDirectory {
            get {
                return (this.Item as volumeinputdirectory);
            }
        }
        
        public bool IsInputTask {
            get {
                return (this.Item is volumeinputtask);
            }
        }
        
        public volumeinputtask InputTask {
            get {
                return (this.Item as volumeinputtask);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Directory", typeof(volumeinputdirectory))]
        [System.Xml.Serialization.XmlElementAttribute("Task", typeof(volumeinputtask))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="task-collection", Namespace="trophy")]
    public class taskcollection {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<taskcollectionParent> parentField;
        
        internal void AddParents(System.Collections.Generic.List<System.Guid> parentsId) {
            System.Collections.Generic.List<taskcollectionParent> foreignParents = new System.Collections.Generic.List<taskcollectionParent>();
            foreach (System.Guid parent in parentsId) {
                taskcollectionParent tmp = new taskcollectionParent();
                tmp.Key = parent;
                foreignParents.Add(tmp);
            }
            this.Parent.AddRange(foreignParents);
        }
        
        public taskcollection() {
            if ((this.parentField == null)) {
                this.parentField = new System.Collections.Generic.List<taskcollectionParent>();
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parent")]
        public System.Collections.Generic.List<taskcollectionParent> Parent {
            get {
                return this.parentField;
            }
            set {
                this.parentField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volumizer-args-type", Namespace="trophy")]
    [System.SerializableAttribute()]
    public class volumizerargstype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerconftype confField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerinittype initField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public void ImportProjections() {
            if ((this.Init.Projections.Count > 0)) {
                return;
            }
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(this.Init.SourceDirectory.Path);
            foreach (System.IO.FileInfo file in dirInfo.GetFiles("*.dcm", System.IO.SearchOption.TopDirectoryOnly)) {
                volumizerinittypeProjection newProj = new volumizerinittypeProjection();
                newProj.FileName = file.Name;
                this.Init.Projections.Add(newProj);
            }
        }
        
        public volumizerargstype() {
            if ((this.initField == null)) {
                this.initField = new volumizerinittype();
            }
            if ((this.confField == null)) {
                this.confField = new volumizerconftype();
            }
        }
        
        public volumizerconftype Conf {
            get {
                return this.confField;
            }
            set {
                this.confField = value;
            }
        }
        
        public volumizerinittype Init {
            get {
                return this.initField;
            }
            set {
                this.initField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="publication-input-type", Namespace="trophy")]
    public class publicationinputtype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string outputPrefixNameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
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
        public string OutputPrefixName {
            get {
                return this.outputPrefixNameField;
            }
            set {
                this.outputPrefixNameField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class pluginparamtypeRegister {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private registrationtype registrationField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string commandField;
        
        public pluginparamtypeRegister Clone() {
            return TaskQueue.Utils.DataSerializer<pluginparamtypeRegister>.ParseXml(TaskQueue.Utils.DataSerializer<pluginparamtypeRegister>.ToXml(this));
        }
        
        public pluginparamtypeRegister() {
            if ((this.registrationField == null)) {
                this.registrationField = new registrationtype();
            }
        }
        
        public registrationtype Registration {
            get {
                return this.registrationField;
            }
            set {
                this.registrationField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class pluginparamtypeReconstruction {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerargstype volumizerField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string commandField;
        
        public pluginparamtypeReconstruction Clone() {
            return TaskQueue.Utils.DataSerializer<pluginparamtypeReconstruction>.ParseXml(TaskQueue.Utils.DataSerializer<pluginparamtypeReconstruction>.ToXml(this));
        }
        
        public pluginparamtypeReconstruction() {
            if ((this.volumizerField == null)) {
                this.volumizerField = new volumizerargstype();
            }
        }
        
        public volumizerargstype Volumizer {
            get {
                return this.volumizerField;
            }
            set {
                this.volumizerField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class pluginparamtypeSegment {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private segmentationtype segmentationField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string commandField;
        
        public pluginparamtypeSegment Clone() {
            return TaskQueue.Utils.DataSerializer<pluginparamtypeSegment>.ParseXml(TaskQueue.Utils.DataSerializer<pluginparamtypeSegment>.ToXml(this));
        }
        
        public pluginparamtypeSegment() {
            if ((this.segmentationField == null)) {
                this.segmentationField = new segmentationtype();
            }
        }
        
        public segmentationtype Segmentation {
            get {
                return this.segmentationField;
            }
            set {
                this.segmentationField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class pluginparamtypeStitch {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private stitchertype stitcherField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string commandField;
        
        public pluginparamtypeStitch Clone() {
            return TaskQueue.Utils.DataSerializer<pluginparamtypeStitch>.ParseXml(TaskQueue.Utils.DataSerializer<pluginparamtypeStitch>.ToXml(this));
        }
        
        public pluginparamtypeStitch() {
            if ((this.stitcherField == null)) {
                this.stitcherField = new stitchertype();
            }
        }
        
        public stitchertype Stitcher {
            get {
                return this.stitcherField;
            }
            set {
                this.stitcherField = value;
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
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Command {
            get {
                return this.commandField;
            }
            set {
                this.commandField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class pluginparamtypePublication {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private publicationargstype publicerField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public pluginparamtypePublication Clone() {
            return TaskQueue.Utils.DataSerializer<pluginparamtypePublication>.ParseXml(TaskQueue.Utils.DataSerializer<pluginparamtypePublication>.ToXml(this));
        }
        
        public pluginparamtypePublication() {
            if ((this.publicerField == null)) {
                this.publicerField = new publicationargstype();
            }
        }
        
        public publicationargstype Publicer {
            get {
                return this.publicerField;
            }
            set {
                this.publicerField = value;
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
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeInfoTableInfoDicomInformation {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationPatient patientField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationStudy studyField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationSeries seriesField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationEquipement equipementField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private tabletypeInfoTableInfoDicomInformationInstance instanceField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public tabletypeInfoTableInfoDicomInformation Clone() {
            return TaskQueue.Utils.DataSerializer<tabletypeInfoTableInfoDicomInformation>.ParseXml(TaskQueue.Utils.DataSerializer<tabletypeInfoTableInfoDicomInformation>.ToXml(this));
        }
        
        public tabletypeInfoTableInfoDicomInformation() {
            if ((this.instanceField == null)) {
                this.instanceField = new tabletypeInfoTableInfoDicomInformationInstance();
            }
            if ((this.equipementField == null)) {
                this.equipementField = new tabletypeInfoTableInfoDicomInformationEquipement();
            }
            if ((this.seriesField == null)) {
                this.seriesField = new tabletypeInfoTableInfoDicomInformationSeries();
            }
            if ((this.studyField == null)) {
                this.studyField = new tabletypeInfoTableInfoDicomInformationStudy();
            }
            if ((this.patientField == null)) {
                this.patientField = new tabletypeInfoTableInfoDicomInformationPatient();
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationPatient Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationStudy Study {
            get {
                return this.studyField;
            }
            set {
                this.studyField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationSeries Series {
            get {
                return this.seriesField;
            }
            set {
                this.seriesField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationEquipement Equipement {
            get {
                return this.equipementField;
            }
            set {
                this.equipementField = value;
            }
        }
        
        public tabletypeInfoTableInfoDicomInformationInstance Instance {
            get {
                return this.instanceField;
            }
            set {
                this.instanceField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class taskcollectionParent {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string uidField;
        
        public System.Guid Key {
            get {
                return new System.Guid(this.Uid);
            }
            set {
                this.Uid = value.ToString();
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
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="taskqueue-model", Namespace="trophy")]
    public class taskqueuemodel {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private object itemField;
        
        public bool IsInputDirectory {
            get {
                return (this.Item is volumeinputdirectory);
            }
        }
        
        public volumeinputdirectory InputDirectory {
            get {
                return (this.Item as volumeinputdirectory);
            }
        }
        
        public bool IsInputTask {
            get {
                return (this.Item is volumeinputtask);
            }
        }
        
        public volumeinputtask InputTask {
            get {
                return (this.Item as volumeinputtask);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Directory", typeof(volumeinputdirectory))]
        [System.Xml.Serialization.XmlElementAttribute("Task", typeof(volumeinputtask))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class volumizerconftypeAppDataPath {
        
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
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="volumizer-conf-type", Namespace="trophy")]
    public class volumizerconftype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerconftypeAppDataPath appDataPathField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private volumizerconftypeExePath exePathField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public void ReplacePathPattern() {
            this.AppDataPath.Path = ReplaceSpecialFolderPattern(this.AppDataPath.Path);
            this.ExePath.Path = ReplaceSpecialFolderPattern(this.ExePath.Path);
        }
        
        private static string ReplaceSpecialFolderPattern(string path) {
            foreach (System.Environment.SpecialFolder folder in new System.Environment.SpecialFolder[] {
                    System.Environment.SpecialFolder.Desktop,
                    System.Environment.SpecialFolder.Programs,
                    System.Environment.SpecialFolder.Personal,
                    System.Environment.SpecialFolder.MyDocuments,
                    System.Environment.SpecialFolder.Favorites,
                    System.Environment.SpecialFolder.Startup,
                    System.Environment.SpecialFolder.StartMenu,
                    System.Environment.SpecialFolder.DesktopDirectory,
                    System.Environment.SpecialFolder.MyComputer,
                    System.Environment.SpecialFolder.ApplicationData,
                    System.Environment.SpecialFolder.LocalApplicationData,
                    System.Environment.SpecialFolder.InternetCache,
                    System.Environment.SpecialFolder.CommonApplicationData,
                    System.Environment.SpecialFolder.System,
                    System.Environment.SpecialFolder.ProgramFiles,
                    System.Environment.SpecialFolder.CommonProgramFiles}) {
                string pattern = string.Format("{{{0}}}", folder);
                if ((folder != System.Environment.SpecialFolder.CommonProgramFiles)) {
                    path = path.Replace(pattern, System.Environment.GetFolderPath(folder));
                }
                else {
                    path = path.Replace(pattern, TaskQueue.Common.Utils.TaskQueuePath.CommonProgramFilesx86);
                }
            }
            path = path.Replace(@"{TWApplicationData}", TaskQueue.Common.Utils.TaskQueuePath.TWAppDataPath);
            return path;
        }
        
        public void CreatePaths() {
            System.IO.Directory.CreateDirectory(this.AppDataPath.Path);
            System.IO.Directory.CreateDirectory(this.ExePath.Path);
        }
        
        public volumizerconftype() {
            if ((this.exePathField == null)) {
                this.exePathField = new volumizerconftypeExePath();
            }
            if ((this.appDataPathField == null)) {
                this.appDataPathField = new volumizerconftypeAppDataPath();
            }
        }
        
        public volumizerconftypeAppDataPath AppDataPath {
            get {
                return this.appDataPathField;
            }
            set {
                this.appDataPathField = value;
            }
        }
        
        public volumizerconftypeExePath ExePath {
            get {
                return this.exePathField;
            }
            set {
                this.exePathField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class volumizerconftypeExePath {
        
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
    [System.Xml.Serialization.XmlRootAttribute("TaskQueueDatabase", Namespace="trophy", IsNullable=false)]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="table-type", Namespace="trophy")]
    public class tabletype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private object itemField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        [System.Xml.Serialization.XmlElementAttribute("TaskTable", typeof(tabletypeTaskTable))]
        [System.Xml.Serialization.XmlElementAttribute("ErrorTable", typeof(tabletypeErrorTable))]
        [System.Xml.Serialization.XmlElementAttribute("InfoTable", typeof(tabletypeInfoTable))]
        [System.Xml.Serialization.XmlElementAttribute("ParamTable", typeof(tabletypeParamTable))]
        [System.Xml.Serialization.XmlElementAttribute("DependencyTable", typeof(tabletypeDependencyTable))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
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
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="publication-args-type", Namespace="trophy")]
    public class publicationargstype {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private publicationinputtype initField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public publicationargstype() {
            if ((this.initField == null)) {
                this.initField = new publicationinputtype();
            }
        }
        
        public publicationinputtype Init {
            get {
                return this.initField;
            }
            set {
                this.initField = value;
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
    
    public class TaskQueueDatabase {
    }
}
