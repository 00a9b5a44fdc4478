namespace TaskQueueCommandSchema {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.4.5.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="trophy", IsNullable=false)]
    public class trophy {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private System.Collections.Generic.List<taskqueuecommandstype> taskQueueCommandsField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private typetaskqueueenum typeField;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private string versionField;

        public System.Collections.Generic.List<taskqueuecommandstype> Commands { get{ return TaskQueueCommands; } }
        
        public trophy() {
            if ((this.taskQueueCommandsField == null)) {
                this.taskQueueCommandsField = new System.Collections.Generic.List<taskqueuecommandstype>();
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TaskQueueCommands")]
        public System.Collections.Generic.List<taskqueuecommandstype> TaskQueueCommands {
            get {
                return this.taskQueueCommandsField;
            }
            set {
                this.taskQueueCommandsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public typetaskqueueenum type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.4.5.9999")]
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="command-type", Namespace="trophy")]
    public class commandtype {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TaskQueueMacro", typeof(macrotype))]
        [System.Xml.Serialization.XmlElementAttribute("TaskQueue", typeof(commandtypeTaskQueue))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private object itemField;

        public bool IsTaskQueue
        {
            get
            {
                return this.Item is commandtypeTaskQueue;
            }
        }

        public commandtypeTaskQueue TaskQueue
        {
            get
            {
                return this.Item as commandtypeTaskQueue;
            }
        }

        public bool IsTaskQueueMacro
        {
            get { return this.Item is macrotype; }
        }

        public macrotype TaskQueueMacro
        {
            get
            {
                return this.Item as macrotype;
            }
        }
    }
}
