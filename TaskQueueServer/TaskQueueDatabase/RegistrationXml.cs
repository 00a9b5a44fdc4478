/*
 * Builds the registration plugin's argument XML. When the registration names no models, they are
 * derived from the task graph: the output directories of the task's segmentation parents become
 * input-directory models, at most three of them. The models are then taken out, the rest is
 * serialized and flattened into name-value pairs, and each directory model is appended as
 * Model_NNN next to ModelsCount. FindTaskDependencyOutput reads the graph through the shared
 * ParamXml.Schema.
 */
namespace TaskQueueDatabase
{
    using System;
    using System.Collections.Generic;
    using TaskQueue.Utils;
    using TaskQueue.Database;


    public class RegistrationXml
    {
        public static string ToXmlArgs(StringArgs args, pluginparamtypeRegister register, Guid taskId)
        {
            args = args ?? new StringArgs();

            // Cloned so that filling in models and detaching them below does not change the
            // caller's parameters.
            register = register.Clone();

            if (register.Registration.Models.Model.Count == 0)
            {
                // RegistrationToModels fills the clone's own model list and returns the same
                // object, so this assignment keeps the same reference.
                register.Registration = TasksToModels(register, taskId);
            }

            registrationtype registration = register.Registration;
            registrationinputtype models = registration.Models;
            // The models are kept locally and left out of the serialized XML, so they appear only
            // as the indexed keys added below.
            registration.Models = new registrationinputtype();

            string xmlArgs = DataSerializer<pluginparamtypeRegister>.ToXml(register);
            args.Merge(StringUtils.XmlToNameValue(xmlArgs));

            // The count covers every model, but a key is written only for input-directory models.
            // With three models where the second is not a directory, the keys are Model_000 and
            // Model_002.
            args.Add("ModelsCount", models.Model.Count.ToString());
            for (int i = 0; i < models.Model.Count; i++)
            {
                taskqueuemodel model = models.Model[i];
                if (model.IsInputDirectory)
                {
                    args.Add(string.Format("Model_{0:000}", i), model.InputDirectory.Path);
                }
            }

            return StringUtils.NameValueToXml(args);
        }

        private static registrationtype TasksToModels(pluginparamtypeRegister register, Guid taskId)
        {
            registrationtype registration = register.Registration;
            return RegistrationToModels(taskId, registration);
        }

        /// <summary>
        /// Fills an empty model list in place and returns the same registration. A registration
        /// that already has models is returned unchanged.
        /// </summary>
        public static registrationtype RegistrationToModels(Guid taskId, registrationtype registration)
        {
            registrationinputtype models = registration.Models;
            List<Guid> taskIds = new List<Guid>();
            // The list holds only this one id, so the loop below runs once.
            taskIds.Add(taskId);

            if (models.Model.Count == 0)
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

                    taskqueuemodel model = new taskqueuemodel();
                    model.Item = directory;
                    models.Model.Add(model);

                    // Stops once three models exist: five segmentation parents yield only the
                    // first three in dependency order.
                    if (models.Model.Count >= 3) break;
                }
            }
            return registration;
        }


        public static TaskQueueSchema Schema { get { return ParamXml.Schema; } }
        /// <summary>
        /// Collects the Output.FullName of each parameter set found from this task. A null task
        /// adds nothing, which gives an empty list.
        /// </summary>
        internal static List<string> FindTaskDependencyOutput(Guid guid)
        {
            List<string> outputDirectory = new List<string>();

            TaskQueueSchema schema = Schema;
            List<pluginparamtype> taskParams = new List<pluginparamtype>();
            tabletypeTaskTableTask task = schema.FindTask(guid);
            AddSegmentationParam(schema, taskParams, task);
            foreach (pluginparamtype param in taskParams)
            {
                outputDirectory.Add(param.Output.FullName);
            }

            return outputDirectory;
        }

        /// <summary>
        /// Adds parameter sets depending on the task type. Types not listed here add nothing.
        /// </summary>
        private static void AddSegmentationParam(TaskQueueSchema schema, List<pluginparamtype> taskParams, tabletypeTaskTableTask task)
        {
            if (task == null) return;

            switch (task.Type)
            {
                // A reconstruction task contributes its own parameters if they are of the
                // reconstruction kind.
                case tasktypeenum.Reconstruction:
                    {
                        pluginparamtype param = schema.FindTaskParams(task);
                        if (param.IsReconstruction)
                        {
                            taskParams.Add(param);
                        }
                    }
                    break;

                // A stitch task adds nothing itself. Each parent is visited by the same rules, so
                // chains of stitch tasks are followed until they reach reconstruction tasks.
                case tasktypeenum.Stitch:
                    {
                        tabletypeDependencyTableDependency dependency = schema.FindTaskDependency(task);
                        foreach (taskcollectionParent parent in dependency.Parents.Parent)
                        {
                            tabletypeTaskTableTask parentTask = schema.FindTask(parent.Key);
                            AddSegmentationParam(schema, taskParams, parentTask);
                        }
                    }
                    break;

                case tasktypeenum.Segmentation:
                    {
                        tabletypeDependencyTableDependency dependency = schema.FindTaskDependency(task);
                        foreach (taskcollectionParent parent in dependency.Parents.Parent)
                        {
                            tabletypeTaskTableTask parentTask = schema.FindTask(parent.Key);
                            pluginparamtype param = schema.FindTaskParams(parentTask);
                            // Only stitcher parents of a segmentation are taken; a parent
                            // without parameters is skipped.
                            if (param != null && param.IsStitcher)
                            {
                                taskParams.Add(param);
                            }
                        }
                    }
                    break;

                case tasktypeenum.Registration:
                    {
                        tabletypeDependencyTableDependency dependency = schema.FindTaskDependency(task);
                        foreach (taskcollectionParent parent in dependency.Parents.Parent)
                        {
                            tabletypeTaskTableTask parentTask = schema.FindTask(parent.Key);
                            pluginparamtype param = schema.FindTaskParams(parentTask);
                            // Only segmentation parents of a registration are taken; a parent
                            // without parameters is skipped.
                            if (param != null && param.IsSegmentation)
                            {
                                taskParams.Add(param);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
