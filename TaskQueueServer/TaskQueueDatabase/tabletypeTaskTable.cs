namespace TaskQueueDatabase {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    public class tabletypeTaskTable : TableManager<tabletypeTaskTable,tabletypeTaskTableTask>, ITable {
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<tabletypeTaskTableTask> tasksField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;
        
        public tabletypeTaskTable(MissingEntryDelegate missingEntry) : 
                this() {
            this.Table = this;
            this.Register(missingEntry);
        }
        
        public int CountTaskByTypeStatus(tasktypeenum taskType,taskstatusenum taskStatus) {
            return FindAllTaskByTypeStatus(taskType, taskStatus).Count;
        }
        
        public System.Collections.Generic.List<tabletypeTaskTableTask> FindAllTaskByTypeStatus(tasktypeenum taskType,taskstatusenum taskStatus) {
            lock(syncRoot) {
                return Tasks.FindAll(t=>t.Type!=0 && ((t.Type & taskType)!=0)
                    &&((t.Status & taskStatus)==t.Status));
            }
        }
        
        public tabletypeTaskTableTask FindByTypeStatus(tasktypeenum taskType,taskstatusenum taskStatus) {
            lock(syncRoot) {
                return Tasks.Find(t=>t.Type!=0 && ((t.Type & taskType)!=0)
                    &&((t.Status & taskStatus)==t.Status));
            }
        }
        
        public void Remove(System.Collections.Generic.List<System.Guid> trash) {
            lock(syncRoot) {
                Tasks.RemoveAll(t=> trash.Contains(t.Key));
            }
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public TableEntryCollection Entries {
            get {
                return new TableEntryCollection(Tasks.ToArray());
            }
        }
        
        public void InsertEntry(ITableEntry entry) {
            if(entry is tabletypeTaskTableTask) {
                var task = entry as tabletypeTaskTableTask;
                Tasks.Add(task);
            }
        }
        
        public void Clear() {
            lock(syncRoot) {
                this.Tasks.Clear();
            }
            this.ResetFinder();
        }

        public tabletypeTaskTable() {
            if ((this.tasksField == null)) {
                this.tasksField = new System.Collections.Generic.List<tabletypeTaskTableTask>();
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Task", IsNullable=false)]
        public System.Collections.Generic.List<tabletypeTaskTableTask> Tasks {
            get {
                return this.tasksField;
            }
            set {
                this.tasksField = value;
            }
        }
        
        /// <remarks/>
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
}
