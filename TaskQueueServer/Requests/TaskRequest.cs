/*
 * Holds XML-serializable task descriptions: sequences, parameters, task info and parent-id lists.
 * Also holds the builders that create processing tasks in the task schema. Each builder follows
 * the same order: fill plugin parameters, create the task, point its output at a folder named
 * after the new task's Uid and create that folder, record dependencies on input tasks, then fire
 * the param-modified notice. Publication instead takes a numbered folder chosen under a lock.
 * TaskQueueRequestHandler is the XML entry point: it parses under a namespace swap, builds and
 * runs the request sequence, and turns any failure into an "unknown command" XML response.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Database;
using TaskQueue.Database.Tables;
using TaskQueue.Information;
using TaskQueue.Network;
using TaskQueue.Network.Tcp.Request.Specialized;
using TaskQueue.Services;
using TaskQueue.Utils;
using MessageId = TaskQueue.Core.MessageId;
using TaskQueueDatabase;

namespace TaskQueue.Requests
{
    /// <summary>
    /// A versioned command string written as semicolon-separated key=value pairs.
    /// </summary>
    [Serializable]
    public class Sequence
    {
        /// <summary>
        /// The setter below parses the text with Version, so malformed version text throws during
        /// deserialization.
        /// </summary>
        Version version = new Version("1.0");
        string command = String.Empty;

        public Sequence()
        {
        }

        [XmlAttribute("version")]
        public string Version
        {
            get
            {
                return this.version.ToString();
            }
            set
            {
                this.version = new Version(value);
            }
        }

        public string Command
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }

        [XmlIgnore]
        public NameValueCollection NameValues
        {
            // Rebuilt on every read. "a=1; b = 2;c;x=y=z" gives a=1 and b=2. "c" and "x=y=z" do
            // not split into exactly two parts, so they are dropped.
            get
            {
                NameValueCollection nvc = new NameValueCollection();
                foreach (string valuepair in this.Command.Split(";".ToCharArray()))
                {
                    // Only newline, tab and space are stripped from each pair. The key and value
                    // are then trimmed separately with the default whitespace trim.
                    char[] trims = new char[] { '\n', '\t', ' ' };
                    string[] keyval = valuepair.Trim(trims).Split("=".ToCharArray());
                    if (keyval.Length == 2)
                    {
                        // NameValueCollection.Add keeps repeated keys, so a repeated key reads
                        // back as its values joined with commas.
                        nvc.Add(keyval[0].Trim(), keyval[1].Trim());
                    }
                }
                return nvc;
            }
        }
    }

    /// <summary>
    /// One key/value pair, both written as XML attributes.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        string key = String.Empty;
        string value = String.Empty;

        public Parameter()
        {
        }

        [XmlAttribute]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        [XmlAttribute]
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    [Serializable]
    public class ParameterCollection : List<Parameter>
    {
        public ParameterCollection()
        {
        }

        public ParameterCollection(Parameter[] parameters)
        {
            AddRange(parameters);
        }
    }

    [Serializable]
    public class ParametersArray
    {
        /// <summary>
        /// Stored as a list but exposed as an array.
        /// </summary>
        ParameterCollection parameters = new ParameterCollection();

        public ParametersArray()
        {

        }


        public TaskQueue.Requests.Parameter[] Parameters
        {
            set
            {
                // Replaces the whole list. The getter's ToArray gives a new array, so writing into
                // that array does not change the stored list.
                this.parameters = new ParameterCollection(value);
            }
            get
            {
                return this.parameters.ToArray();
            }

        }
    }

    [Serializable]
    public class Taskinfo
    {
        Version version = new Version("1.0");
        /// <summary>
        /// Used when the XML gives no Priority attribute.
        /// </summary>
        taskpriorityenum priorityLevel = taskpriorityenum.Medium;
        String type = String.Empty;
        ParametersArray parameters = new ParametersArray();
        Script script = new Script();
        Sequence sequence = new Sequence();

        public Taskinfo()
        {
        }

        [XmlAttribute("Version")]
        public string Version
        {
            get
            {
                return this.version.ToString();
            }
            set
            {
                this.version = new Version(value);
            }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        [XmlAttribute("Priority")]
        public taskpriorityenum PriorityLevel
        {
            get
            {
                return this.priorityLevel;
            }
            set
            {
                this.priorityLevel = value;
            }
        }

        /// <summary>
        /// Passes through to ParametersArray, so each read returns a fresh array of the same
        /// Parameter objects.
        /// </summary>
        public TaskQueue.Requests.Parameter[] Parameters
        {
            set
            {
                this.parameters.Parameters = value;
            }
            get
            {
                return this.parameters.Parameters;
            }
        }

        public Script Script
        {
            get
            {
                return this.script;
            }
            set
            {
                this.script = value;
            }
        }

        public Sequence Sequence
        {
            get
            {
                return this.sequence;
            }
            set
            {
                this.sequence = value;
            }
        }

        [XmlIgnore]
        public NameValueCollection NameValues
        {
            get
            {
                // Built from Parameters on each read. Repeated keys are merged the same way as in
                // Sequence.NameValues.
                NameValueCollection nvc = new NameValueCollection();
                foreach (Parameter p in Parameters)
                {
                    nvc.Add(p.Key, p.Value);
                }
                return nvc;
            }
        }

    }

    /// <summary>
    /// Root element that pairs a type string with one Taskinfo.
    /// </summary>
    public class trophy
    {
        string type = string.Empty;
        Taskinfo taskInfo = new Taskinfo();
        public trophy()
        {
        }

        [XmlAttribute("type")]
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public Taskinfo TaskInfo
        {
            get
            {
                return this.taskInfo;
            }
            set
            {
                this.taskInfo = value;
            }
        }
    }

    /// <summary>
    /// Builds a registration task that depends on a set of segmentation tasks.
    /// </summary>
    public class RegistrationRequest
    {
        /// <summary>
        /// Creation d'un task registration
        /// </summary>
        /// <param name="segmentations">Liste des task input</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <param name="Priority">Priorite de la tache</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskRegistration(List<tabletypeTaskTableTask> segmentations, DirectoryInfo Output, taskpriorityenum Priority)
        {
            // Uses the shared schema from TaskQueueStorage.
            return (CreateTaskRegistration(TaskQueueStorage.TaskQueueSchema, segmentations, Output, Priority));
        }

        /// <summary>
        /// Creation d'un task registration avec priority normal
        /// </summary>
        /// <param name="segmentations">Liste des task input</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskRegistration(TaskQueueSchema Schema, List<tabletypeTaskTableTask> segmentations, DirectoryInfo Output)
        {
            return CreateTaskRegistration(Schema, segmentations, Output, taskpriorityenum.Medium);
        }

        public static tabletypeTaskTableTask CreateTaskRegistration(TaskQueueSchema Schema, List<tabletypeTaskTableTask> segmentations, DirectoryInfo Output, taskpriorityenum priority)
        {
            // create task registration
            pluginparamtype pluginparam = new pluginparamtype();
            pluginparam.Item = new pluginparamtypeRegister();
            pluginparamtypeRegister plugParamSeg = pluginparam.Registration;
            plugParamSeg.Registration = new registrationtype();
            plugParamSeg.Version = "1.0";
            plugParamSeg.Command = "Registration";
            registrationtype regSeg = plugParamSeg.Registration;
            // The base output folder is set before creation. The task's Uid, and with it the final
            // folder, exists only after CreateTaskRegistration below.
            pluginparam.Output.FullName = Output.FullName;

            tabletypeTaskTableTask taskRegistration = Schema.CreateTaskRegistration(pluginparam, priority);

            // update output task parameter
            pluginparamtype taskParams = Schema.FindTaskParams(taskRegistration);
            taskParams.Output.FullName = Path.Combine(Output.FullName, taskRegistration.Uid.ToString() );
            taskParams.CreateOutputDirectory();

            // Each segmentation's Key is recorded as a parent of the registration task. An empty
            // list records no parents.
            List<Guid> Dependencies = new List<Guid>();
            foreach (tabletypeTaskTableTask segmentation in segmentations)
            {
                Dependencies.Add(segmentation.Key);
            }
            Schema.AddTaskDepend(taskRegistration, Dependencies, true);
            // Fired after the output path change, on the parameters found for the created task.
            Schema.FireTaskParamModified(taskRegistration);
            return taskRegistration;
        }


    }
    /// <summary>
    /// Cette class construit et sauvegarde les taches liées à la segmentation dans la bdd
    /// </summary>
    public class SegmentationRequest
    {
        /// <summary>
        /// Creation d'un task segmentation avec priority normal
        /// </summary>
        /// <param name="stitch">La tache parente</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskSegmentation(tabletypeTaskTableTask stitch, DirectoryInfo Output)
        {
            return CreateTaskSegmentation(stitch, Output, taskpriorityenum.Medium);
        }
        /// <summary>
        /// Creation d'un task segmentation
        /// </summary>
        /// <param name="stitch">Le volume en entrée</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskSegmentation(tabletypeTaskTableTask stitch, DirectoryInfo Output, taskpriorityenum Priority)
        {
            return (CreateTaskSegmentation(TaskQueueStorage.TaskQueueSchema, stitch, Output, Priority));
        }

        public static tabletypeTaskTableTask CreateTaskSegmentation(TaskQueueSchema Schema, tabletypeTaskTableTask stitch, DirectoryInfo Output, taskpriorityenum priority)
        {
            // create task segmentation
            pluginparamtype pluginparam = new pluginparamtype();
            pluginparam.Item = new pluginparamtypeSegment();
            pluginparamtypeSegment plugParamSeg = pluginparam.Segmentation;
            plugParamSeg.Segmentation = new segmentationtype();
            plugParamSeg.Version = "1.0";
            plugParamSeg.Command = "Segment"; // pour définir la ligne de commande en cas de soumission serveur-serveur
            pluginparam.Output.FullName = Output.FullName;

            segmentationtype segmentation = plugParamSeg.Segmentation;
            segmentation.Volumes.Volume.Item = new volumeinputtask();
            volumeinputtask volumeInputTask = segmentation.Volumes.Volume.InputTask;
            // The segmentation input points to the stitch through its Uid. The dependency below
            // uses the stitch's Key.
            volumeInputTask.Uid = stitch.Uid;

            // create task
            tabletypeTaskTableTask taskSegmentation = Schema.CreateTaskSegmentation(pluginparam, priority);

            //  update output task parameter
            pluginparamtype taskParams = Schema.FindTaskParams(taskSegmentation);
            taskParams.Output.FullName = Path.Combine(Output.FullName, taskSegmentation.Uid.ToString());
            taskParams.CreateOutputDirectory();

            List<Guid> Dependencies = new List<Guid>();
            // Exactly one parent: the stitch task.
            Dependencies.Add(stitch.Key);
            Schema.AddTaskDepend(taskSegmentation, Dependencies, true);
            Schema.FireTaskParamModified(taskSegmentation);
            return taskSegmentation;
        }
    }


    /// <summary>
    /// Builds a stitch task that depends on every given volume task.
    /// </summary>
    public class StitcherRequest
    {
        /// <summary>
        /// Creation d'un task stitch avec priority normal
        /// </summary>
        /// <param name="volumes">Liste des tasks volumes en entrée</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskStitcher(List<tabletypeTaskTableTask> volumes, DirectoryInfo Output)
        {
            return CreateTaskStitcher(volumes, Output, taskpriorityenum.Medium);
        }

        /// <summary>
        /// Creation d'un task stitch
        /// </summary>
        /// <param name="volumes">Liste des tasks volumes en entrée</param>
        /// <param name="Output">Repertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskStitcher(List<tabletypeTaskTableTask> volumes, DirectoryInfo Output, taskpriorityenum Priority)
        {
            return CreateTaskStitcher(TaskQueueStorage.TaskQueueSchema, volumes, Output, Priority);
        }

        public static tabletypeTaskTableTask CreateTaskStitcher(TaskQueueSchema Schema, List<tabletypeTaskTableTask> volumes, DirectoryInfo Output, taskpriorityenum priority)
        {
            // create task stitch
            pluginparamtype pluginparam = new pluginparamtype();
            pluginparam.Version = "1.0";
            pluginparam.Item = new pluginparamtypeStitch();
            pluginparam.Output.FullName = Output.FullName;

            pluginparamtypeStitch plugParamStitch = pluginparam.Stitcher;
            plugParamStitch.Stitcher = new stitchertype();
            plugParamStitch.Version = "1.0";
            plugParamStitch.Command = "Stitch";

            // create task
            tabletypeTaskTableTask taskStitch = Schema.CreateTaskStitcher(pluginparam, priority);

            // update output task parameter
            pluginparamtype taskParams = Schema.FindTaskParams(taskStitch);
            // Same Output\Uid rule as the other builders, applied after the task exists.
            taskParams.Output.FullName = Path.Combine(Output.FullName, taskStitch.Uid.ToString());
            taskParams.CreateOutputDirectory();


            List<Guid> Dependencies = new List<Guid>();
            // Each volume's Key becomes a parent of the stitch task.
            foreach (tabletypeTaskTableTask volume in volumes)
            {
                Dependencies.Add(volume.Key);
            }
            Schema.AddTaskDepend(taskStitch, Dependencies, true);

            Schema.FireTaskParamModified(taskStitch);

            return taskStitch;
        }

    }

    /// <summary>
    /// Builds a reconstruction task from a folder of 2D projection images. It adds no dependencies.
    /// </summary>
    public class VolumizerRequest
    {
        /// <summary>
        /// Ajoute une tache avec priority normal
        /// </summary>
        /// <param name="proj">Répertoire des image 2d</param>
        /// <param name="Output">Répertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskReconstruction(
            DirectoryInfo proj, 
            DirectoryInfo Output,
            bool objrecons )
        {
            return CreateTaskReconstruction(proj, Output, taskpriorityenum.Medium,objrecons);
        }

        /// <summary>
        /// Ajoute une tache 
        /// </summary>
        /// <param name="proj">Répertoire des image 2d</param>
        /// <param name="Output">Répertoire de sortie</param>
        /// <returns></returns>
        public static tabletypeTaskTableTask CreateTaskReconstruction(
            DirectoryInfo proj, 
            DirectoryInfo Output, 
            taskpriorityenum Priority,
            bool objrecons)
        {
            return (CreateTaskReconstruction(TaskQueueStorage.TaskQueueSchema, proj, Output, Priority,objrecons));
        }

        public static tabletypeTaskTableTask CreateTaskReconstruction(
            TaskQueueSchema Schema, 
            DirectoryInfo proj, 
            DirectoryInfo Output, 
            taskpriorityenum priority,
            bool objrecons)
        {
            // create task reconstruction
            pluginparamtype pluginparam = new pluginparamtype();
            pluginparam.Version = "1.0";
            pluginparam.Item = new pluginparamtypeReconstruction();
            pluginparam.Output.FullName = Output.FullName;

            pluginparam.Reconstruction.Version = "1.0";
            pluginparam.Reconstruction.Command = "AddTaskVolumizer";
            // Volumzer parameters
            pluginparam.Reconstruction.Volumizer.Version = "1.0";
            pluginparam.Reconstruction.Volumizer.Init.SourceDirectory.Path = proj.FullName;
            volumizerinittype plugin = pluginparam.Reconstruction.Volumizer.Init;
            // Guid.Empty is written as the Uid text of the volumizer init section.
            plugin.Uid = Guid.Empty.ToString();

            // Set Object Reconstruction option
            pluginparam.Reconstruction.Volumizer.Init.ObjectRecons = objrecons;

            // get volumizer config
            pluginparam.Reconstruction.Volumizer.Conf = TypeConverter<Config.Conf, volumizerconftype>.Convert(Config.Plugin.Volumizer.Conf);
            if (objrecons)
            {
                // The suffix is appended with no separator, so ".../Volumizer" becomes
                // ".../Volumizer3DObject". This happens before ReplacePathPattern so the appended
                // text also goes through pattern replacement.
                pluginparam.Reconstruction.Volumizer.Conf.AppDataPath.Path += "3DObject";
                pluginparam.Reconstruction.Volumizer.Conf.ExePath.Path += "3DObject";
            }
            // update conf paths
            pluginparam.Reconstruction.Volumizer.Conf.ReplacePathPattern();
            pluginparam.Reconstruction.Volumizer.Conf.CreatePaths();

            // import projections
            if (pluginparam.Reconstruction.Volumizer.Init.Projections.Count == 0)
            {
                pluginparam.Reconstruction.Volumizer.ImportProjections();
            }

            // If the import still finds no projection, no task is created.
            if (pluginparam.Reconstruction.Volumizer.Init.Projections.Count > 0)
            {
                // get dicom data from first image
                string fileName = Path.Combine(
                    pluginparam.Reconstruction.Volumizer.Init.SourceDirectory.Path,
                    pluginparam.Reconstruction.Volumizer.Init.Projections[0].FileName);
                // DICOM data from the first listed projection only is dumped, parsed and stored
                // with the task.
                string xmlDicomInfo = Information.Dicom.DumpXml(fileName);
                tabletypeInfoTableInfoDicomInformation dataDcm = DicomInformationFiller.Parse(xmlDicomInfo);

                // create task
                tabletypeTaskTableTask taskReconstruction = Schema.CreateTaskReconstruction(pluginparam, dataDcm, priority);

                // update output task parameter
                pluginparamtype taskParams = Schema.FindTaskParams(taskReconstruction);
                taskParams.Output.FullName = Path.Combine(Output.FullName, taskReconstruction.Uid.ToString());
                taskParams.CreateOutputDirectory();

                Schema.FireTaskParamModified(taskReconstruction);

                return taskReconstruction;
            }

            // Callers get null when the source folder yields no projections, and must check for
            // it.
            return null;
        }
    }


    public class PublicationRequest
    {
        /// <summary>
        /// Serializes folder numbering across threads in GetDirectoryOutputName.
        /// </summary>
        private static object sync = new object();
        public static tabletypeTaskTableTask CreateTaskPublication(TaskQueueSchema Schema, tabletypeTaskTableTask inputTask, DirectoryInfo Output, taskpriorityenum priority, string strDirectoryName)
        {
            // create task publication
            pluginparamtype pluginparam = new pluginparamtype();
            pluginparam.Item = new pluginparamtypePublication();
            // Creates and returns a numbered folder such as base\VOL_3. The folder already exists
            // when this returns.
            pluginparam.Output.FullName = GetDirectoryOutputName(Output, inputTask.Type, strDirectoryName);

            DirectoryInfo OutputDir = new DirectoryInfo(pluginparam.Output.FullName);

            // create a value for the private volume directory
            string outputDirTemp;
            // The check on Name ensures the last underscore in FullName lies in the folder's own
            // name. C:\out\VOL_3 gives C:\out\VOL_TEMP_3.
            if (OutputDir.Name.Contains("_"))
            {
                outputDirTemp = OutputDir.FullName.Substring(0, OutputDir.FullName.LastIndexOf('_') + 1);
                outputDirTemp += "TEMP_";
                outputDirTemp += OutputDir.FullName.Substring(OutputDir.FullName.LastIndexOf('_') + 1);
            }
            else
            {
                // Without an underscore, for example a custom name "Run" giving "Run1", the
                // temporary folder is the output folder itself. Create on an existing folder does
                // nothing.
                outputDirTemp = OutputDir.FullName;
            }

            //create directory
            DirectoryInfo OutputTempDir = new DirectoryInfo(outputDirTemp);
            OutputTempDir.Create();

            pluginparamtypePublication pluginItem = pluginparam.Publication;
            pluginItem.Publicer = new publicationargstype();
            pluginItem.Publicer.Version = "1.0";
            pluginItem.Version = "1.0";
            publicationargstype publication = pluginItem.Publicer;
            // The publication refers to its input by Uid. The dependency below uses the input
            // task's Key.
            publication.Init.Uid = inputTask.Uid;
            publication.Init.Version = "1.0";

            // Unlike the other builders, the output is not moved into a Uid subfolder after
            // creation.
            tabletypeTaskTableTask taskPublication = Schema.CreateTaskPublication(pluginparam, priority);

            List<Guid> Dependencies = new List<Guid>();
            Dependencies.Add(inputTask.Key);
            Schema.AddTaskDepend(taskPublication, Dependencies, true);

            Schema.FireTaskParamModified(taskPublication);

            return taskPublication;
        }

        private string ProcessPublication()
        {
            string strOutputPath = string.Empty;

            return strOutputPath;
        }

        /// <summary>
        /// Return the output name according to the Task Input
        /// </summary>
        /// <param name="baseOutputDir"></param>
        /// <param name="taskType"></param>
        /// <param name="strDirectoryName"></param>
        /// <returns>String des annuaire crée</returns>
        private static string GetDirectoryOutputName(DirectoryInfo baseOutputDir, tasktypeenum taskType, string strDirectoryName)
        {
            string taskName;
            // Reconstruction gives "VOL_", Stitch gives "VOL_STITCH_", and every other type gives
            // "TASK_".
            switch (taskType)
            {
                case tasktypeenum.Reconstruction:
                    taskName = "VOL_";
                    break;
                case tasktypeenum.Stitch:
                    taskName = "VOL_STITCH_";
                    break;
                default:
                    taskName = "TASK_";
                    break;
            }

            // A non-empty strDirectoryName replaces the prefix entirely. "Run_" with an existing
            // Run_2 yields Run_3, whatever the task type.
            if (strDirectoryName != "")
            {
                taskName = strDirectoryName;
            }


            string outputName;
            // The folder is made under the lock that picks its number, so two calls never get the
            // same number.
            lock (sync)
            {
                int nDirName = GetNextDirSuffix(baseOutputDir, taskName);

                outputName = System.IO.Path.Combine(
                   baseOutputDir.ToString(), taskName + nDirName);
                Directory.CreateDirectory(outputName);
            }

            return outputName;
        }

        /// <summary>
        /// Returns one more than the largest number that follows the prefix in the names of the
        /// subfolders that start with it. Example: VOL_1 and VOL_4 give 5; with none, or on an I/O
        /// error, it returns 1.
        /// </summary>
        private static int GetNextDirSuffix(DirectoryInfo targetDirectory, string prefix)
        {
            // Starting at 0 means an empty or missing folder yields 1. Suffixes parsed as
            // negative, such as VOL_-5, cannot lower the result.
            int iResult = 0;
            targetDirectory.Refresh();
            try
            {
                // select all directory having the prefix
                if (targetDirectory.Exists)
                {
                    // "VOL_*" also matches "VOL_STITCH_2", whose rest is no number, so it is skipped.
                    foreach (DirectoryInfo di in targetDirectory.GetDirectories(prefix + "*", SearchOption.TopDirectoryOnly))
                    {
                        // extract the suffix value
                        int value = -1;
                        // The suffix is parsed as an integer after the prefix, so VOL_007 counts
                        // as 7.
                        string strValue = di.Name.Substring(prefix.Length);
                        if (Int32.TryParse(strValue, out value))
                        {
                            iResult = Math.Max(iResult, value);
                        }
                    }
                }
            }
            catch
            {
                iResult = 0;
            }

            return iResult + 1;
        }
    }
    /// <summary>
    /// Entry point that takes a whole XML request text and returns the response text.
    /// </summary>
    public class TaskQueueRequestHandler : IRequest, IRequest<string, string>
    {
        private static IRequest CreateRequest(string xmlRequest)
        {

            // Parses the text into the command tree. A null result is turned into
            // ArgumentException, which Process catches.
            TaskQueueCommandSchema.trophy filltask = DataSerializer<TaskQueueCommandSchema.trophy>.ParseXml(xmlRequest);
                

            if (filltask == null)
            {
                throw new ArgumentException("Invalid Request");
            }

            // Building the sequence can already run requests, through CreateMacroRequest, while
            // the caller still holds the serializer lock.
            return TaskQueueRequest.CreateRequestSequence(filltask.Commands);
        }

        public string Process(string xmlRequest)
        {
            string response = string.Empty;
            try
            {
                TraceLog.WriteVerbose((int)MessageId.RequestProcess, (int)Verbose.V2, "TaskQueueRequestHandler", "Creating Request");
                IRequest req = null;
                // The namespace is swapped on a shared static while the request is parsed, so both
                // the swap and the restore are done under the shared lock. The restore runs even
                // when parsing throws.
                lock (DataSerializer<TaskProgress>.SyncRoot)
                {
                    // keep current xmlns
                    string saveXmlns = DataSerializer<TaskProgress>.Xmlns;

                    // definit namespace for parser
                    DataSerializer<TaskProgress>.Xmlns = "trophyyyy";
                    try
                    {
                        req = CreateRequest(xmlRequest);
                    }
                    finally
                    {
                        // restore output result xmlns
                        DataSerializer<TaskProgress>.Xmlns = saveXmlns;
                    }
                }

                // Only the final request runs outside the lock. If the sequence came back null,
                // this call throws and the catch below builds the error response.
                response = req.Process(string.Empty);
                // The request text is logged only when a response was produced.
                if (response != null)
                {
                    TraceLog.WriteVerbose((int)MessageId.RequestProcess, 3, "Xml Request", xmlRequest);
                }

            }
            catch (Exception ex)
            {
                // Any failure in parsing, building or running ends here. The caller gets an XML
                // response naming the unknown command instead of an exception.
                TraceLog.WriteError((int)MessageId.RequestProcess, (int)Verbose.V1, "TaskQueueRequestHandler: Request Creation Error" , ex.Message);
                RequestTest requestNotFound = RequestTest.FromCommand(RequestCommand.Unkown);
                
                // The same error request is also written to the console as XML.
                Console.WriteLine(DataSerializer<RequestTest>.ToXml(requestNotFound));
                response = DataSerializer<ResponseTest>.ToXml(new ResponseTest() { Message = requestNotFound.CommandStr });
            }
            return response;
        }
    }

    /// <summary>
    /// Wraps one parent task id so it serializes as a TaskId attribute.
    /// </summary>
    [Serializable]
    public class ParentId
    {
        Guid taskId = Guid.Empty;

        /// <summary>
        /// default contructor for XmlSerializer
        /// </summary>
        public ParentId()
        {
        }

        public ParentId(Guid taskId)
        {
            this.taskId = taskId;
        }

        [XmlAttribute]
        public Guid TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }
    }

    /// <summary>
    /// List of parent ids. The extra Add lets callers pass a bare Guid.
    /// </summary>
    [Serializable]
    public class ParentCollection : List<ParentId>
    {
        public ParentCollection()
        {
        }

        /// <summary>
        /// Helper Add to handle List.Add with only Id
        /// </summary>
        /// <param name="taskId"></param>
        public void Add(Guid taskId)
        {
            base.Add(new ParentId(taskId));
        }
    }

    /// <summary>
    /// Pairs a task id with the list of its parent task ids. The setter can replace the list,
    /// including with null.
    /// </summary>
    [Serializable]
    public class TaskDependeciesHandler
    {
        Guid taskId = Guid.Empty;
        ParentCollection dependencies = new ParentCollection();

        public TaskDependeciesHandler()
        {
        }

        [XmlAttribute]
        public Guid TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        public ParentCollection Dependencies
        {
            get { return dependencies; }
            set { dependencies = value; }
        }
    }
}
