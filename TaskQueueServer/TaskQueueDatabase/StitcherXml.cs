/*
 * Builds the stitcher plugin's argument XML. When the stitcher lists no volumes, they are derived
 * from the task graph: reconstruction outputs reached through the task's parents become
 * input-directory volumes, at most three of them. The volumes are then taken out, the rest is
 * serialized and flattened, and each directory volume is appended as Volume_NNN next to
 * VolumesCount. FindTaskDependencyOutput is also used by SegmentationXml, and its Segmentation
 * case serves that caller.
 */
namespace TaskQueueDatabase
{
    using System;
    using System.Collections.Generic;
    using TaskQueue.Utils;
    using TaskQueue.Database;
    

    public class StitcherXml
    {
        public static string ToXmlArgs(StringArgs args, pluginparamtypeStitch stitch, Guid taskId)
        {
            args = args ?? new StringArgs();

            // Cloned so that filling in and detaching volumes does not change the caller's
            // parameters.
            stitch = stitch.Clone();

            if (stitch.Stitcher.Volumes.Volume.Count == 0)
            {
                stitch.Stitcher = TasksToVolumes(stitch, taskId);
            }

            stitchertype stitcher = stitch.Stitcher;
            stitcherinputtype volumes = stitcher.Volumes;
            // The volumes are kept locally and left out of the serialized XML, so they appear only
            // as indexed keys.
            stitcher.Volumes = new stitcherinputtype();

            string xmlArgs = DataSerializer<pluginparamtypeStitch>.ToXml(stitch);
            args.Merge(StringUtils.XmlToNameValue(xmlArgs));

            // The count covers every volume, but a key is written only for input-directory
            // volumes, so gaps in the numbering are possible.
            args.Add("VolumesCount", volumes.Volume.Count.ToString());
            for (int i = 0; i < volumes.Volume.Count; i++)
            {
                volumeinputtype volume = volumes.Volume[i];
                if (volume.IsInputDirectory)
                {
                    args.Add(string.Format("Volume_{0:000}", i), volume.InputDirectory.Path);
                }
            }

            return StringUtils.NameValueToXml(args);
        }


        private static stitchertype TasksToVolumes(pluginparamtypeStitch stitch, Guid taskId)
        {
            stitchertype stitcher = stitch.Stitcher;
            return StitcherToVolume(taskId, stitcher);
        }

        /// <summary>
        /// Fills an empty volume list in place and returns the same stitcher. One that already has
        /// volumes is returned unchanged.
        /// </summary>
        public static stitchertype StitcherToVolume(Guid taskId, stitchertype stitcher)
        {
            stitcherinputtype volumes = stitcher.Volumes;
            List<Guid> taskIds = new List<Guid>();
            taskIds.Add(taskId);

            if (volumes.Volume.Count == 0)
            {
                List<string> outputs = new List<string>();
                foreach (Guid guid in taskIds)
                {
                    outputs.AddRange(FindTaskDependencyOutput(guid));
                }

                foreach (string dir in outputs)
                {
                    volumeinputdirectory directory = new volumeinputdirectory();
                    directory.Path = dir;

                    volumeinputtype volumeInput = new volumeinputtype();
                    volumeInput.Item = directory;
                    volumes.Volume.Add(volumeInput);

                    // The cap is three volumes in total. A stitch whose parent is another stitch
                    // over four reconstructions yields only the first three outputs.
                    if (volumes.Volume.Count >= 3) break;
                }
            }

            return stitcher;
        }

        public static TaskQueueSchema Schema { get { return ParamXml.Schema; } }
        /// <summary>
        /// Maps each parameter set collected from this task to its Output.FullName. A null task
        /// yields an empty list.
        /// </summary>
        internal static List<string> FindTaskDependencyOutput(Guid guid)
        {
            List<string> outputDirectory = new List<string>();

            TaskQueueSchema schema = Schema;
            List<pluginparamtype> taskParams = new List<pluginparamtype>();
            tabletypeTaskTableTask task = schema.FindTask(guid);
            AddReconstructionParam(schema, taskParams, task);
            foreach (pluginparamtype param in taskParams)
            {
                outputDirectory.Add(param.Output.FullName);
            }

            return outputDirectory;
        }


        private static void AddReconstructionParam(TaskQueueSchema schema, List<pluginparamtype> taskParams, tabletypeTaskTableTask task)
        {
            if (task == null) return;

            switch (task.Type)
            {
                case tasktypeenum.Reconstruction:
                    {
                        pluginparamtype param = schema.FindTaskParams(task);
                        if (param.IsReconstruction)
                        {
                            taskParams.Add(param);
                        }
                    }
                    break;

                // A stitch task adds nothing itself and recurses into each parent. Two
                // reconstruction parents R1 and R2 therefore give their two outputs, in parent
                // order.
                case tasktypeenum.Stitch:
                    {
                        tabletypeDependencyTableDependency dependency = schema.FindTaskDependency(task);
                        foreach (taskcollectionParent parent in dependency.Parents.Parent)
                        {
                            tabletypeTaskTableTask parentTask = schema.FindTask(parent.Key);
                            AddReconstructionParam(schema, taskParams, parentTask);
                        }
                    }
                    break;

                // Unlike the other cases, every parent's parameters are added here without
                // checking their kind.
                case tasktypeenum.Segmentation:
                    {
                        tabletypeDependencyTableDependency dependency = schema.FindTaskDependency(task);
                        foreach (taskcollectionParent parent in dependency.Parents.Parent)
                        {
                            tabletypeTaskTableTask parentTask = schema.FindTask(parent.Key);
                            pluginparamtype param = schema.FindTaskParams(parentTask);
                            taskParams.Add(param);
                        }
                    }
                    break;
            }
        }
    }
}
