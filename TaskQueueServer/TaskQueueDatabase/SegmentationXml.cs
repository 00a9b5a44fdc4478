/*
 * Builds the segmentation plugin's argument XML around its single input volume. If that volume is
 * an input directory with an empty path, or refers to an input task, it is replaced by the one
 * output directory found through StitcherXml.FindTaskDependencyOutput. The volume is then taken
 * out of the serialized parameters and written as VolumesCount and Volume_000.
 */
namespace TaskQueueDatabase
{
    using System;
    using System.Collections.Generic;
    using TaskQueue.Utils;
    using TaskQueue.Database;
    

    public class SegmentationXml
    {
        /// <summary>
        /// True only for an input directory whose path is exactly the empty string; a null path
        /// does not count.
        /// </summary>
        private static bool IsInputDirectoryEmpty(segmentationtype segmentation)
        {
            return segmentation.Volumes.Volume.IsInputDirectory
                && string.Empty == segmentation.Volumes.Volume.InputDirectory.Path;
        }

        public static string ToXmlArgs(StringArgs args, pluginparamtypeSegment segment, Guid taskId)
        {
            args = args ?? new StringArgs();

            segment = segment.Clone();

            if (IsInputDirectoryEmpty(segment.Segmentation) ||
                segment.Segmentation.Volumes.Volume.IsInputTask)
            {
                segment.Segmentation = TasksToVolumes(segment, taskId);
            }

            segmentationtype segmentation = segment.Segmentation;
            segmentationinputtype volumes = segmentation.Volumes;
            segmentation.Volumes = new segmentationinputtype();

            string xmlArgs = DataSerializer<pluginparamtypeSegment>.ToXml(segment);
            args.Merge(StringUtils.XmlToNameValue(xmlArgs));

            // VolumesCount is always "1", even when Volume_000 is left out because the volume is
            // not a directory.
            args.Add("VolumesCount", string.Format("{0}", 1));
            volumeinputtype volume = volumes.Volume;
            if (volume.IsInputDirectory)
            {
                args.Add(string.Format("Volume_{0:000}", 0), volume.InputDirectory.Path);
            }

            return StringUtils.NameValueToXml(args);
        }
 
        private static segmentationtype TasksToVolumes(pluginparamtypeSegment segment, Guid taskId)
        {
            segmentationtype segmentation = segment.Segmentation;
            return SegmentationToVolume(taskId, segmentation);
        }

        public static segmentationtype SegmentationToVolume(Guid taskId, segmentationtype segmentation)
        {
            segmentationinputtype volumes = segmentation.Volumes;
            List<Guid> taskIds = new List<Guid>();
            taskIds.Add(taskId);

            if (IsInputDirectoryEmpty(segmentation) ||
                segmentation.Volumes.Volume.IsInputTask)
            {
                List<string> outputs = new List<string>();
                foreach (Guid guid in taskIds)
                {
                    outputs.AddRange(StitcherXml.FindTaskDependencyOutput(guid));
                }
                // The volume is replaced only when exactly one output was found. For a
                // segmentation task every parent contributes one output, so two parents leave the
                // volume as it was.
                if (outputs.Count == 1)
                {
                    volumeinputdirectory directory = new volumeinputdirectory();
                    directory.Path = outputs[0];
                    volumes.Volume.Item = directory;
                }
            }

            return segmentation;
        }

        public static TaskQueueSchema Schema { get { return ParamXml.Schema; } }
    }
}
