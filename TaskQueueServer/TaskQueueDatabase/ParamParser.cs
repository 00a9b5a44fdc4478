/*
 * Turns a task's plugin parameters into a flat name-value XML argument document.
 * ParamXml.ToXmlArgs seeds the arguments with the plugin output path and hands them to the builder
 * for the parameter's kind. The publication, stitcher, segmentation and registration builders look
 * up the task graph through the static ParamXml.Schema, so it must be assigned before they run.
 * The rest of the file holds volumizer configuration, projection and init data classes whose Copy
 * methods fill an existing object from another one.
 */
namespace TaskQueueDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using TaskQueue.Utils;
    using TaskQueue.Database;


    public class ParamXml
    {
        /// <summary>
        /// Shared by every builder through their Schema properties. It stays null until assigned,
        /// and the builders dereference it directly.
        /// </summary>
        private static TaskQueueSchema schema = null;

        public static string ToXmlArgs(pluginparamtype param)
        {
            string xml = string.Empty;

            StringArgs args = new StringArgs();
            // Every kind starts from this entry. The chosen builder merges its own entries into
            // the same StringArgs.
            args["PluginOutputPath"] = param.Output.FullName;

            // The kinds are tested in this fixed order and the first match wins. Reconstruction is
            // the only kind built without the task key, because VolumizerXml does not look at the
            // task graph.
            if (param.IsReconstruction)
            {
                xml = VolumizerXml.ToXmlArgs(args, param.Reconstruction);
            }
            else if (param.IsStitcher)
            {
                xml = StitcherXml.ToXmlArgs(args, param.Stitcher, param.Key);
            }
            else if (param.IsSegmentation)
            {
                xml = SegmentationXml.ToXmlArgs(args, param.Segmentation, param.Key);
            }
            else if (param.IsRegistration)
            {
                xml = RegistrationXml.ToXmlArgs(args, param.Registration, param.Key);
            }
            else if (param.IsPublication)
            {
                xml = PublicationXml.ToXmlArgs(args, param.Publication, param.Key);
            }
            else
            {
                // Reached when the parameters match none of the five kinds; no XML is produced.
                throw new Exception("ParamXml.ToXmlArgs, Unknow TaskParam");
            }

            return xml;
        }

        public static TaskQueueSchema Schema
        {
            set { schema = value; }
            get { return schema; }
        }
    }


    public class PublicationXml
    {
        public static TaskQueueSchema Schema { get { return ParamXml.Schema; } }

        /// <summary>
        /// Adds the prefix name, then looks for an input path through the task graph: the
        /// publication task's dependency entry supplies its parents.
        /// </summary>
        public static string ToXmlArgs(StringArgs args, pluginparamtypePublication publication, Guid taskId)
        {
            args = args ?? new StringArgs();

            args["OutputPrefixName"] = publication.Publicer.Init.OutputPrefixName;

            tabletypeTaskTableTask task = Schema.FindTask(taskId);
            tabletypeDependencyTableDependency dependency = Schema.FindTaskDependency(task);
            // Only the first parent counts: with parents A and B, PluginInputPath is A's output
            // path. It is left unset when A has no parameters.
            if (dependency.Parents.Parent.Count > 0)
            {
                tabletypeTaskTableTask parentTask = Schema.FindTask(dependency.Parents.Parent[0].Uid);
                pluginparamtype param = Schema.FindTaskParams(parentTask);
                if (param != null)
                {
                    args["PluginInputPath"] = param.Output.FullName;
                }
            }

            return StringUtils.NameValueToXml(args);
        }
    }
    public class VolumizerXml
    {
        /// <summary>
        /// Works on a clone so that the caller's reconstruction keeps its projections.
        /// </summary>
        public static string ToXmlArgs(StringArgs args, pluginparamtypeReconstruction reconstruction)
        {
            args = args ?? new StringArgs();

            reconstruction = reconstruction.Clone();

            List<volumizerinittypeProjection> projections = reconstruction.Volumizer.Init.Projections;
            // The projections are detached before serializing so they stay out of the flattened
            // arguments. Each one is then added under an indexed key instead: two projections give
            // ProjectionsCount "2", Projection_000 and Projection_001.
            reconstruction.Volumizer.Init.Projections = new List<volumizerinittypeProjection>();
            string xmlArgs = DataSerializer<pluginparamtypeReconstruction>.ToXml(reconstruction);
            args.Merge(StringUtils.XmlToNameValue(xmlArgs));

            args.Add("ProjectionsCount", projections.Count.ToString());
            for (int i = 0; i < projections.Count; i++)
            {
                string fileName = projections[i].FileName;
                args.Add(string.Format("Projection_{0:000}", i), fileName);
            }

            return StringUtils.NameValueToXml(args);
        }
    }


    public class VolumizerConf
    {
        private string appDataPath;
        private string exePath;
        private string version;

        public VolumizerConf()
        {
            appDataPath = string.Empty;
            exePath = string.Empty;
            version = string.Empty;
        }


        public string AppDataPath
        {
            get { return appDataPath; }
            set { appDataPath = value; }
        }

        public string ExePath
        {
            get { return exePath; }
            set { exePath = value; }
        }

        [XmlAttribute]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// The self check skips copying onto itself; all three strings are assigned from the
        /// source.
        /// </summary>
        public void Copy(VolumizerConf src)
        {
            if (this == src) return;
            AppDataPath = src.AppDataPath;
            ExePath = src.ExePath;
            Version = src.Version;
        }
    }

    [Serializable]
    public class Projection
    {
        private string fileName = string.Empty;

        public Projection()
        {
        }

        public Projection(string fileName)
        {
            this.fileName = fileName;
        }

        [XmlAttribute]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public void Copy(Projection src)
        {
            FileName = src.FileName;
        }
    }

    [Serializable]
    public class VolumizerInit
    {
        private string outputPath;
        private string sourceDirectory;

        private Guid uid = Guid.Empty;
        private List<volumizerinittypeProjection> projections = new List<volumizerinittypeProjection>();

        public VolumizerInit()
        {
        }

        /// <summary>
        /// Replaces the current Uid with a new random Guid.
        /// </summary>
        public void NewUid()
        {
            uid = Guid.NewGuid();
        }

        [XmlAttribute]
        public Guid Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        public string SourceDirectory
        {
            get { return sourceDirectory; }
            set { sourceDirectory = value; }
        }

        public string OutputPath
        {
            get { return outputPath; }
            set { outputPath = value; }
        }

        public List<volumizerinittypeProjection> Projections
        {
            get { return projections; }
            set { projections = value; }
        }

        public void Copy(VolumizerInit src)
        {
            if (this == src) return;

            Uid = src.Uid;
            SourceDirectory = src.SourceDirectory;
            OutputPath = src.OutputPath;
            // Unlike the other fields, Projections is taken through BinarySerializer<...>.Clone
            // instead of assigning the source's list reference.
            Projections = BinarySerializer<List<volumizerinittypeProjection>>.Clone(src.Projections);
        }
    }


    [Serializable]
    public class VolumizerParams
    {
        private VolumizerConf conf = new VolumizerConf();
        private VolumizerInit init = new VolumizerInit();

        public VolumizerParams()
        {
        }

        public VolumizerConf Conf
        {
            get { return conf; }
            set { conf = value; }
        }
        public VolumizerInit Init
        {
            get { return init; }
            set { init = value; }
        }

        /// <summary>
        /// Copies into the existing Conf and Init objects instead of replacing them, so references
        /// to those objects stay valid.
        /// </summary>
        public void Copy(VolumizerParams src)
        {
            if (this == src) return;
            Conf.Copy(src.Conf);
            Init.Copy(src.Init);
        }
    }
}
