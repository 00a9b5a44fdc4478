namespace TaskQueueDatabase
{
	using System.Xml.Serialization;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("TaskQueueSchema", "2.5.33.9999")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="trophy")]
	public class tabletypeInfoTableInfoDicomInformationInstanceImageNumberOfFrames {
    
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
	public class tabletypeInfoTableInfoDicomInformationInstanceImageSamplesPerPixel {
    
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
	public class tabletypeInfoTableInfoDicomInformationInstanceImageRows {
    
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
	public class tabletypeInfoTableInfoDicomInformationInstanceImageColumns {
    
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
	public class tabletypeInfoTableInfoDicomInformationInstanceImageBitsStored {
    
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
}
