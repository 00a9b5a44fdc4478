/*
 * Holds DICOM metadata as a tree of small objects: patient with name and sex, study, series with
 * number and modality, equipment, and instance with class, transfer syntax and image sizes. Every
 * class creates its nested objects up front and offers an Empty property that returns a new
 * default instance. Each class also has a Copy method that writes the source's values into the
 * existing nested objects instead of replacing them. The XmlAttribute marks shape the XML that
 * DataSerializer produces.
 */
using System;

namespace TaskQueueImport.Data
{
    /// <summary>
    /// Every type in this tree carries Serializable because BinaryFormatter, used by
    /// BinarySerializer.Clone, rejects any object in the graph whose type lacks it; a new nested
    /// type needs the mark too.
    /// </summary>
    [Serializable()]
    public class DicomInformation
    {
        /// <summary>
        /// Each field starts as a new object from Empty, so two instances never share nested
        /// objects by default, and Copy can write into them without a null check.
        /// </summary>
        private Patient patient = Patient.Empty;
        private Study study = Study.Empty;
        private Series series = Series.Empty;
        private Equipement equipement = Equipement.Empty;
        private Instance instance = Instance.Empty;

        #region Construct
        public DicomInformation()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The setter replaces the nested object, so references taken earlier keep the old one;
        /// Copy instead updates the object in place.
        /// </summary>
        public Patient Patient 
        {
            get { return patient; }
            set { patient = value; }
        }
        public Study Study
        {
            get { return study; }
            set { study = value; }
        }
        public Series Series
        {
            get { return series; }
            set { series = value; }
        }
        public Equipement Equipement
        {
            get { return equipement; }
            set { equipement = value; }
        }
        public Instance Instance
        {
            get { return instance; }
            set { instance = value; }
        }
        #endregion

        #region empty
        /// <summary>
        /// Returns a new object on every read, not a shared singleton, so changing what it returns
        /// never affects other users of Empty.
        /// </summary>
        public static DicomInformation Empty
        {
            get
            {
                return new DicomInformation();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Each part is copied into the object this instance already holds, so references obtained
        /// earlier from Patient or Study see the new values. Both src and every nested object on
        /// either side must be non-null; a null part throws NullReferenceException partway, after
        /// the earlier parts are already copied.
        /// </summary>
        public void Copy(DicomInformation src)
        {
            // Reference comparison, since == is not overloaded here; copying an object onto itself
            // returns at once.
            if (this == src)
                return;
            Patient.Copy(src.Patient);
            Study.Copy(src.Study);
            Series.Copy(src.Series);
            Equipement.Copy(src.Equipement);
            Instance.Copy(src.Instance);
        }

        #endregion

    }

    [Serializable()]
    public class Sex
    {
        private string value = string.Empty;
        private string meaning = string.Empty;

        #region constructors
        public Sex()
        {
        }
        #endregion

        #region Serialize properties

        [System.Xml.Serialization.XmlAttribute]
        public string Value
        {
            get { return value; }
            // In a setter value is the implicit parameter, so the field must be written as
            // this.value; the getter has no such parameter and reads the field.
            set { this.value = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Meaning
        {
            get { return meaning; }
            set { meaning = value; }
        }
        #endregion

        #region empty
        public static Sex Empty
        {
            get
            {
                return new Sex();
            }
        }
        #endregion

        #region Deep Copy
        public void Copy(Sex src)
        {
            if (this == src)
                return;
            Value = src.Value;
            Meaning = src.Meaning;
        }
        #endregion
    }

    [Serializable()]
    public class Name
    {
        private string family = string.Empty;
        private string given = string.Empty;
        private string middle = string.Empty;
        private string suffix = string.Empty;
        private string prefix = string.Empty;

        #region constructors
        public Name()
        {

        }
        #endregion

        #region Serializable properties

        [System.Xml.Serialization.XmlAttribute]
        public string Family 
        {
            get { return family; }
            set { family = value; }
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Given
        {
            get { return given; }
            set { given = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Middle
        {
            get { return middle; }
            set { middle = value; }
        }
        [System.Xml.Serialization.XmlAttribute]
        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }
        #endregion

        #region To string
        /// <summary>
        /// Joins family and given name with one space and leaves out Middle, Prefix and Suffix;
        /// Family "X" with Given "Y" gives "X Y", and an empty Name gives a single space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", Family, Given);
        }
        #endregion

        #region empty
        public static Name Empty
        {
            get
            {
                return new Name();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Copies all five parts, including the three that ToString leaves out.
        /// </summary>
        public void Copy(Name src)
        {
            if (this == src)
                return;
            Family = src.Family;
            Given = src.Given;
            Middle = src.Middle;
            Suffix = src.Suffix;
            Prefix = src.Prefix;
        }
        #endregion
    }

    [Serializable()]
    public class Patient 
    {
        private Name name = Name.Empty;
        /// <summary>
        /// Kept apart from Name.Family; nothing here keeps the two in step, though Copy copies
        /// both.
        /// </summary>
        private string family = string.Empty;
        /// <summary>
        /// MinValue stands for an unset birth day; BirthDayStr then yields the short date of year
        /// 1, for example "1/1/0001" under en-US formatting.
        /// </summary>
        private DateTime birthDay = DateTime.MinValue;
        private Sex sex = Sex.Empty;

        #region constructors
        public Patient()
        {
        }
        #endregion

        #region Serializable properties
        public Name Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Family
        {
            get { return family; }
            set { family = value; }
        }

        public Sex Sex
        {
            get { return sex; }
            set { sex = value; }
        }

        #region birth day might be a DateTime and a string serializable XmlAttrbute property
        /// <summary>
        /// Skipped by XmlSerializer; the date is written and read only through BirthDayStr as the
        /// BirthDay attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime BirthDay
        {
            get { return birthDay; }
            set { birthDay = value; }
        }

        /// <summary>
        /// Written with ToShortDateString and read with DateTime.Parse, both in the current
        /// culture. A value round-trips only when writer and reader share a culture, and the time
        /// of day is dropped. Text that does not parse throws FormatException.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("BirthDay")]
        public string BirthDayStr
        {
            get { return BirthDay.ToShortDateString(); }
            set { this.BirthDay = DateTime.Parse(value); }
        }
        #endregion
        #endregion

        #region empty
        public static Patient Empty
        {
            get
            {
                return new Patient();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Name and Sex are copied into the existing objects; Family and BirthDay are values and are
        /// assigned directly.
        /// </summary>
        public void Copy(Patient src)
        {
            if (this == src)
                return;
            Name.Copy(src.Name);
            Family = src.Family;
            BirthDay = src.BirthDay;
            Sex.Copy(src.Sex);
        }
        #endregion
    }

    [Serializable()]
    public class Study
    {
        /// <summary>
        /// Takes DateTime.Now at construction, so a new or Empty Study carries its creation time
        /// rather than a fixed default; Series and Instance do the same for their Date.
        /// </summary>
        private DateTime date = DateTime.Now;
        private string uid = string.Empty;

        #region constructors
        public Study()
        {
        }
        #endregion

        #region serializable properties

        /// <summary>
        /// As an attribute, XmlSerializer writes the DateTime in the culture-independent
        /// xs:dateTime form, unlike Patient.BirthDayStr.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }
        #endregion

        #region empty
        public static Study Empty
        {
            get
            {
                return new Study();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Both members are values, so plain assignment already gives a full copy.
        /// </summary>
        public void Copy(Study src)
        {
            if (this == src)
                return;
            Date = src.Date;
            Uid = src.Uid;
        }
        #endregion    
    }

    [Serializable()]
    public class Modality 
    {
        private string value = string.Empty;
        private string meaning = string.Empty;

        #region constructors
        public Modality()
        {
        }
        #endregion

        #region serializable properties
        [System.Xml.Serialization.XmlAttribute]
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Meaning
        {
            get { return meaning; }
            set { meaning = value; }
        }
        #endregion

        #region empty
        public static Modality Empty
        {
            get
            {
                return new Modality();
            }
        }
        #endregion

        #region Deep Copy
        public void Copy(Modality src)
        {
            if (this == src)
                return;
            Value = src.Value;
            Meaning = src.Meaning;
        }
        #endregion 
    }

    [Serializable()]
    public class Series
    {
        private string uid = string.Empty;
        private Number number = Number.Empty;
        private DateTime date = DateTime.Now;
        private Modality modality = Modality.Empty;

        #region constructors
        public Series()
        {
        }
        #endregion

        #region serializable proerties
        [System.Xml.Serialization.XmlAttribute]
        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        /// <summary>
        /// Number and Modality have no XmlAttribute, so each is serialized as a child element
        /// carrying its own attributes.
        /// </summary>
        public Number Number
        {
            get { return number; }
            set { number = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public Modality Modality
        {
            get { return modality; }
            set { modality = value; }
        }
        #endregion

        #region empty
        public static Series Empty
        {
            get
            {
                return new Series();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Uid and Date are assigned; Number and Modality are copied into the objects this Series
        /// already holds.
        /// </summary>
        public void Copy(Series src)
        {
            if (this == src)
                return;
            Uid = src.Uid;
            Number.Copy(src.Number);
            Date = src.Date;
            Modality.Copy(src.Modality);
        }
        #endregion 
    }

    [Serializable()]
    public class Equipement
    {
        private string modelName = string.Empty;

        #region constructors
        public Equipement()
        {
        }
        #endregion

        #region serializable properties
        [System.Xml.Serialization.XmlAttribute]
        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }

        #endregion

        #region empty
        public static Equipement Empty
        {
            get
            {
                return new Equipement();
            }
        }
        #endregion

        #region Deep Copy
        public void Copy(Equipement src)
        {
            if (this == src)
                return;
            ModelName = src.ModelName;
        }
        #endregion 
    }

    [Serializable()]
    public class Class
    {
        private string value = string.Empty;
        private string meaning = string.Empty;

        #region constructors
        public Class()
        {
        }
        #endregion

        #region serializable properties

        [System.Xml.Serialization.XmlAttribute]
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Meaning
        {
            get { return meaning; }
            set { meaning = value; }
        }
        #endregion

        #region empty
        public static Class Empty
        {
            get
            {
                return new Class();
            }
        }
        #endregion

        #region Deep Copy
        public void Copy(Class src)
        {
            if (this == src)
                return;
            Value = src.Value;
            Meaning = src.Meaning;
        }
        #endregion 
    }

    [Serializable()]
    public class Transfersyntax
    {
        private string value = string.Empty;
        private string meaning = string.Empty;

        #region constructors
        public Transfersyntax()
        {
        }
        #endregion

        #region serializable properties

        [System.Xml.Serialization.XmlAttribute]
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Meaning
        {
            get { return meaning; }
            set { meaning = value; }
        }
        #endregion

        #region empty
        public static Transfersyntax Empty
        {
            get
            {
                return new Transfersyntax();
            }
        }
        #endregion

        #region Deep Copy
        public void Copy(Transfersyntax src)
        {
            if (this == src)
                return;
            Value = src.Value;
            Meaning = src.Meaning;
        }
        #endregion 
    }

    [Serializable()]
    public class Number
    {
        /// <summary>
        /// Defaults to 0, and an attribute missing from the XML leaves it at 0, so a read 0 cannot
        /// be told apart from an unset value.
        /// </summary>
        private int value = 0;

        #region constructors
        public Number()
        {
        }
        #endregion

        #region serializable properties

        [System.Xml.Serialization.XmlAttribute]
        public int Value
        {
            get { return value; }
            set { this.value = value; }
        }
        #endregion

        #region empty
        public static Number Empty
        {
            get
            {
                return new Number();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Series, Instance and Image call this to copy counts without replacing their Number
        /// objects.
        /// </summary>
        public void Copy(Number src)
        {
            if (this == src)
                return;
            Value = src.Value;
        }
        #endregion 
    }

    [Serializable()]
    public class Image
    {
        /// <summary>
        /// Five of the six fields are separate Number objects, serialized as child elements; only
        /// PhotometricInterpretation is an attribute on Image.
        /// </summary>
        private Number numberOfFrames = Number.Empty;
        private Number samplesPerPixel = Number.Empty;
        private string photometricInterpretation = string.Empty;
        private Number rows = Number.Empty;
        private Number columns = Number.Empty;
        private Number bitsStored = Number.Empty;

        #region constructors
        public Image(){}
        #endregion

        #region serializable properties

        public Number NumberOfFrames
        {
            get { return numberOfFrames; }
            set { numberOfFrames = value; }
        }

        public Number SamplesPerPixel
        {
            get { return samplesPerPixel; }
            set { samplesPerPixel = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string PhotometricInterpretation
        {
            get { return photometricInterpretation; }
            set { photometricInterpretation = value; }
        }

        public Number Rows
        {
            get { return rows; }
            set { rows = value; }
        }

        public Number Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        public Number BitsStored
        {
            get { return bitsStored; }
            set { bitsStored = value; }
        }
        #endregion

        #region empty
        public static Image Empty
        {
            get
            {
                return new Image();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Each Number is copied into the existing one, while the string PhotometricInterpretation
        /// is simply assigned.
        /// </summary>
        public void Copy(Image src)
        {
            if (this == src)
                return;
            NumberOfFrames.Copy(src.NumberOfFrames);
            SamplesPerPixel.Copy(src.SamplesPerPixel);
            PhotometricInterpretation = src.PhotometricInterpretation;
            Rows.Copy(src.Rows);
            Columns.Copy(src.Columns);
            BitsStored.Copy(src.BitsStored);
        }
        #endregion 
    }

    [Serializable]
    public class Instance
    {
        private string uid = string.Empty;
        private DateTime date = DateTime.Now;
        private Number number = Number.Empty;
        private Class clas = Class.Empty;
        private Transfersyntax transfersyntax = Transfersyntax.Empty;
        private Image image = Image.Empty;

        #region constructors
        public Instance()
        {
        }
        #endregion

        #region serializable properties

        [System.Xml.Serialization.XmlAttribute]
        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public Number Number
        {
            get { return number; }
            set { number = value; }
        }

        public Class Class
        {
            get { return clas; }
            set { clas = value; }
        }

        public Transfersyntax Transfersyntax
        {
            get { return transfersyntax; }
            set { transfersyntax = value; }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; }
        }
        #endregion

        #region empty
        public static Instance Empty
        {
            get
            {
                return new Instance();
            }
        }
        #endregion

        #region Deep Copy
        /// <summary>
        /// Uid and Date are assigned; Number, Class, Transfersyntax and Image are copied in place,
        /// and Image in turn copies each of its Numbers.
        /// </summary>
        public void Copy(Instance src)
        {
            if (this == src)
                return;
            Uid = src.Uid;
            Date = src.Date;
            Number.Copy(src.Number);
            Class.Copy(src.Class);
            Transfersyntax.Copy(src.Transfersyntax);
            Image.Copy(src.Image);
        }
        #endregion 
    }
}
