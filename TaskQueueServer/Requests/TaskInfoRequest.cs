/*
 * Turns an AddTaskInfo macro into a graph of processing tasks in the task queue schema.
 * ProcessAddTaskInfo holds TaskQueueMonitor.SyncRoot while it loads the TaskInfo XML file named by
 * the macro. It then routes the file by version and program id to one of three builders: a fixed
 * standard pipeline, a pipeline driven by folder names, or an explicit named sequence. Each
 * builder creates the reconstruction, stitch, segmentation, registration and publication tasks it
 * needs, then one macro task that depends on all of them. The reply is the macro's key as Task
 * XML, and failures come back as short reply strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using TaskQueue.Common.Utils;
using TaskQueue.Core;
using TaskQueue.Response;
using TaskQueue.Utils;
using Task = TaskQueue.Response.Task;

namespace TaskQueue.Requests
{
	/// <summary>
	/// The standard programs (ids under 100) a TaskInfo file names in its ProgramId parameter.
	/// </summary>
	public enum ProgramId
	{
		/// <summary>
		/// Ids 1 to 4 are the only ones ProcessStandardCommand accepts; any other id below 100 gets
		/// Invalid ProgId.
		/// </summary>
		VOLUMIZER_VG_D = 1,
		VOLUMIZERX_VG = 2,
		VOLUMIZERX_VG_D = 3,
		VOLUMIZERX_VG_D_BITEWING = 4
	}

	public class TaskInfoRequest : MacroRequest
	{
		public TaskInfoRequest(TaskQueueCommandSchema.macrotype macro)
			: base(macro)
		{
		}

		#region Overloads
		/// <summary>
		/// Only AddTaskInfo yields a handler. Any other command returns null, invoking it in
		/// TaskRequestBase.Process throws, and the request answers Ko.
		/// </summary>
		protected override ProcessCommand ProcessCommand
		{
			get
			{
				ProcessCommand ret = null;

				switch (Macro.Command)
				{
					case "AddTaskInfo":
						ret = ProcessAddTaskInfo;
						break;
				}

				return ret;
			}
		}

		/// <summary>
		/// Loads the TaskInfo file and dispatches it. Any exception while loading or building, such
		/// as a missing file or an unparsable Version, becomes the reply text.
		/// </summary>
		private string ProcessAddTaskInfo()
		{
			// Holding the lock for the whole build keeps any other code that locks
			// TaskQueueMonitor.SyncRoot from running while this TaskInfo's tasks are created.
			lock (TaskQueueMonitor.SyncRoot)
			{
				// MacroRequest.Create only builds this request when Item is non-null, so the file
				// name is read directly.
				TaskQueueCommandSchema.macrotypeTaskInfo taskInfoFile = Macro.Item;
				string output = "Invalid TaskInfo";

				try
				{
					trophy taskInfo = DataSerializer<trophy>.LoadXml(taskInfoFile.FileName, string.Empty);

					ProcessTaskInfoCB processTaskInfo = null;

					NameValueCollection nameValues = taskInfo.TaskInfo.NameValues;
					// A ProgramId that is absent or not an integer becomes -1. For a version 1
					// file that leads to ProcessStandardCommand, whose switch rejects it.
					int progId = 0;
					if (!int.TryParse(nameValues["ProgramId"], out progId))
					{
						progId = -1;
					}

					// Version 2 or later always uses the explicit sequence, whatever the program
					// id. Otherwise ids below 100 take the standard pipeline and ids of 100 or
					// more the folder-name pipeline. Example: Version 1.0 with ProgramId 103 goes
					// to ProcessTaskInfoCommand.
					Version version = new Version(taskInfo.TaskInfo.Version);
					if (version.Major >= 2)
					{
						processTaskInfo = ProcessTaskInfoCommandSequence;

						// For sequence files the scan folder is the folder holding the TaskInfo
						// file. For example, jobs\42\taskinfo.xml gives jobs\42, which replaces
						// any path the file declared.
						DirectoryInfo taskDir = new DirectoryInfo(taskInfoFile.FileName);
						taskInfo.TaskInfo.Script.TaskQueue.Plugin.SourceDirectory.Path = taskDir.Parent.FullName;
					}
					else if (progId < 100)
					{
						processTaskInfo = ProcessStandardCommand;
					}
					else
					{
						processTaskInfo = ProcessTaskInfoCommand;
					}

					output = processTaskInfo(taskInfo.TaskInfo, progId);
				}
				catch (Exception e)
				{
					// The exception message itself becomes the reply, in place of Invalid
					// TaskInfo.
					output = e.Message;
				}
				
				return output;
			}
		}

		delegate string ProcessTaskInfoCB(Taskinfo taskInfo, int progId);

		/// <summary>
		/// Builds the pipeline for program ids 1 to 4: reconstruction, an optional stitch, one
		/// publication of the last volume task and a macro over all of them. This method does not
		/// remove tasks created before an early return.
		/// </summary>
		private string ProcessStandardCommand(Taskinfo taskInfo, int progId)
		{
			TaskQueueDatabase.tabletypeTaskTableTask volumeTask = null;

			TraceLog.WriteInformation((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", string.Format("Receive TaskInfoCommand standard (progId={0})", progId));

			if (progId >= 100)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: invalid program ID");
				return "Invalid ProgId";
			}

			DirectoryInfo temporaryDirectory = new DirectoryInfo(TaskQueuePath.TempDataPath);
			DirectoryInfo destination = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.Output.Root);
			DirectoryInfo sourceDir = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.SourceDirectory.Path);

			List<TaskQueueDatabase.tabletypeTaskTableTask> taskList = new List<TaskQueueDatabase.tabletypeTaskTableTask>();

			switch ((ProgramId)progId)
			{
				// Program 1 reconstructs the whole source folder as one volume.
				case ProgramId.VOLUMIZER_VG_D:
					volumeTask = VolumizerRequest.CreateTaskReconstruction(sourceDir, temporaryDirectory, true);
					if (volumeTask == null)
					{
						TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Reconstruction task failed");
						return "Invalid TaskInfo";
					}
					taskList.Add(volumeTask);
					break;
				// Programs 2 to 4 reconstruct each immediate subfolder and stitch the volumes when
				// there are two or more. Example: three subfolders give three reconstructions and
				// one stitch, and the stitch is published. A single subfolder has its
				// reconstruction published directly.
				case ProgramId.VOLUMIZERX_VG:
				case ProgramId.VOLUMIZERX_VG_D:
				case ProgramId.VOLUMIZERX_VG_D_BITEWING:
					{
						List<TaskQueueDatabase.tabletypeTaskTableTask> stitchTasks = new List<TaskQueueDatabase.tabletypeTaskTableTask>();
						List<DirectoryInfo> directories = new List<DirectoryInfo>();
						directories.AddRange(sourceDir.GetDirectories());
						foreach (DirectoryInfo dir in directories)
						{
							volumeTask = VolumizerRequest.CreateTaskReconstruction(dir, temporaryDirectory, true);
							if (volumeTask == null)
							{
								TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Reconstruction task failed");
								return "Invalid TaskInfo";
							}
							taskList.Add(volumeTask);
							stitchTasks.Add(volumeTask);
						}

						if (stitchTasks.Count >= 2)
						{
							volumeTask = StitcherRequest.CreateTaskStitcher(stitchTasks, temporaryDirectory);
							if (volumeTask == null)
							{
								TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Stitch task failed");
								return "Invalid TaskInfo";
							}
							taskList.Add(volumeTask);
						}
						break;
					}
				// Any other id below 100 ends here, including the -1 used for a missing ProgramId.
				default:
					TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: invalid program ID");
					return "Invalid ProgId";
			}

			// Null here means the source folder had no subfolders, because every task created
			// above was already checked.
			if (volumeTask == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create task failed");
				return "Invalid TaskInfo";
			}

			TaskQueueDatabase.tabletypeTaskTableTask publicationTask = PublicationRequest.CreateTaskPublication(Schema, volumeTask, destination, taskInfo.PriorityLevel, "");
			if (publicationTask == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Publication task failed");
				return "Invalid TaskInfo";
			}
			taskList.Add(publicationTask);

			// The macro depends on every task created here, the publication included, so the
			// reply's single key covers all of them.
			List<Guid> dependencies = new List<Guid>();
			foreach (TaskQueueDatabase.tabletypeTaskTableTask task in taskList)
			{
				dependencies.Add(new Guid(task.Uid));
			}

			TaskQueueDatabase.tabletypeTaskTableTask macro = Schema.CreateMacroTask(dependencies, taskInfo.PriorityLevel);
			if (macro == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: Failed to create Macro task");
				return "Invalid TaskInfo";
			}

			var reply = new Task();
			reply.TaskId = macro.Key;

			return ResponseBuilder<Task>.Serialize("taskqueue", reply);
		}

		/// <summary>
		/// Builds the pipeline for program ids of 100 or more from subfolder names. Subfolders are
		/// grouped into maxilla, mandible and bite sets, and each set is reconstructed and, with
		/// two or more folders, stitched. Each set's result is then segmented. Some ids add a
		/// registration, and the last result is published under a macro.
		/// </summary>
		private string ProcessTaskInfoCommand(Taskinfo taskInfo, int progId)
		{
			TraceLog.WriteInformation((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", string.Format("Receive TaskInfoCommand without sequence (progId={0})", progId));

			if (progId < 100)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: invalid program ID");
				return "Invalid ProgId";
			}

			DirectoryInfo temporaryDirectory = new DirectoryInfo(TaskQueuePath.TempDataPath);
			DirectoryInfo destination = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.Output.Root);
			DirectoryInfo sourceDir = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.SourceDirectory.Path);
			DirectoryInfo[] tempdirs = sourceDir.GetDirectories();
			List<DirectoryInfo> dirsMaxillary = new List<DirectoryInfo>();
			List<DirectoryInfo> dirsMandible = new List<DirectoryInfo>();
			List<DirectoryInfo> dirsBite = new List<DirectoryInfo>();
			List<TaskQueueDatabase.tabletypeTaskTableTask> taskList = new List<TaskQueueDatabase.tabletypeTaskTableTask>();

			// Each list starts with all subfolders, and FilterByName keeps those whose name
			// contains the keyword. A folder matching no keyword is never processed. A folder
			// matching two keywords, such as maxilla_bite, is reconstructed once in each set.
			dirsMaxillary.AddRange(tempdirs);
			dirsMandible.AddRange(tempdirs);
			dirsBite.AddRange(tempdirs);

			FilterByName(dirsMaxillary, "maxilla");
			FilterByName(dirsMandible, "mandible");
			FilterByName(dirsBite, "bite");

			List<List<DirectoryInfo>> listDirsToProcess = new List<List<DirectoryInfo>>();
			// The order maxilla, mandible, bite fixes the order of the segmentation tasks. Without
			// registration, it therefore decides which task is published.
			listDirsToProcess.AddRange(new List<DirectoryInfo>[] { dirsMaxillary, dirsMandible, dirsBite });

			TaskQueueDatabase.tabletypeTaskTableTask volumeTask = null;
			// for each lists of directory create the volumizer tasks
			// create also the stitch task if required and the voxel segment
			List<Guid> stitchedTask = new List<Guid>();
			// stitchedTask gets one key per non-empty set: the stitch's key for two or more
			// folders, or the lone reconstruction's key for one. An empty set adds nothing.
			foreach (List<DirectoryInfo> dirs in listDirsToProcess)
			{
				List<TaskQueueDatabase.tabletypeTaskTableTask> tasksToStitch = new List<TaskQueueDatabase.tabletypeTaskTableTask>();

				foreach (DirectoryInfo dir in dirs)
				{
					volumeTask = VolumizerRequest.CreateTaskReconstruction(dir, temporaryDirectory, true);
					if (volumeTask == null)
					{
						TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Reconstruction task failed");
						return "Invalid TaskInfo";
					}
					taskList.Add(volumeTask);
					tasksToStitch.Add(volumeTask);
				}

				// Stitching task
				if (tasksToStitch.Count >= 2)
				{
					volumeTask = StitcherRequest.CreateTaskStitcher(tasksToStitch, temporaryDirectory);
					if (volumeTask == null)
					{
						TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Stitch task failed");
						return "Invalid TaskInfo";
					}

					stitchedTask.Add(volumeTask.Key);
					taskList.Add(volumeTask);
				}
				// A single scan needs no stitch: its reconstruction is segmented itself.
				else if (tasksToStitch.Count == 1)
				{
					stitchedTask.Add(tasksToStitch[0].Key);
				}
			}

			// Create Voxel task
			Guid[] registrationTask = stitchedTask.ToArray();
			// registrationTask keeps the per-set keys. stitchedTask is cleared and reused to hold
			// the segmentation keys created below.
			stitchedTask.Clear();

			// Each set's result gets its own segmentation, which AddTaskDepend makes run after
			// that result. A key that FindTask cannot resolve ends the build without a log entry.
			foreach (Guid taskId in registrationTask)
			{
				TaskQueueDatabase.tabletypeTaskTableTask prevTask = TaskQueue.Services.TaskQueueStorage.TaskQueueSchema.FindTask(taskId);
				if (prevTask == null)
				{
					return "Invalid TaskInfo";
				}

				volumeTask = SegmentationRequest.CreateTaskSegmentation(prevTask, temporaryDirectory);
				if (volumeTask == null)
				{
					TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Segmentation task failed");
					return "Invalid TaskInfo";
				}

				taskList.Add(volumeTask);

				List<Guid> listPrev = new List<Guid>();
				listPrev.Add(taskId);

				// Add Constraint to be sure than nextTask will be ran after prevTask
				Schema.AddTaskDepend(volumeTask, listPrev, true);

				stitchedTask.Add(volumeTask.Key);
			}

			// Only program ids 103, 104, 203 and 204 add a registration over all segmentation
			// tasks; other ids skip it.
			bool generateRegistration = false;
			generateRegistration |= 103 == progId;
			generateRegistration |= 104 == progId;
			generateRegistration |= 203 == progId;
			generateRegistration |= 204 == progId;

			if (generateRegistration)
			{
				List<TaskQueueDatabase.tabletypeTaskTableTask> prevTaskList = new List<TaskQueueDatabase.tabletypeTaskTableTask>();
				foreach (Guid taskId in stitchedTask)
				{
					prevTaskList.Add(Schema.FindTask(taskId));
				}

				volumeTask = RegistrationRequest.CreateTaskRegistration(Schema, prevTaskList, temporaryDirectory);
				if (volumeTask == null)
				{
					TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Registration task failed");
					return "Invalid TaskInfo";
				}
				taskList.Add(volumeTask);
			}

			// Null here means no subfolder name contained any keyword. Otherwise volumeTask is the
			// registration or, without one, the last segmentation created, and that task is
			// published. Example: program 101 with maxilla_a, maxilla_b and mandible_a publishes
			// only the mandible segmentation.
			if (volumeTask == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create task failed");
				return "Invalid TaskInfo";
			}

			// Create Publication task
			volumeTask = PublicationRequest.CreateTaskPublication(Schema, volumeTask, destination, taskInfo.PriorityLevel, "");
			if (volumeTask == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Publication task failed");
				return "Invalid TaskInfo";
			}
			taskList.Add(volumeTask);

			// Build depedency list for Macro Task
			List<Guid> dependencies = new List<Guid>();
			foreach (TaskQueueDatabase.tabletypeTaskTableTask task in taskList)
			{
				dependencies.Add(new Guid(task.Uid));
			}

			volumeTask = Schema.CreateMacroTask(dependencies, taskInfo.PriorityLevel);
			if (volumeTask == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: Failed to create Macro task");
				return "Invalid TaskInfo";
			}

			Task reply = new Task();
			reply.TaskId = volumeTask.Key;

			return ResponseBuilder<Task>.Serialize("taskqueue", reply);
		}

		/// <summary>
		/// Builds tasks from the file's named Sequence, in listed order. Each name's prefix picks
		/// the task kind, and its value lists earlier task names, or a subfolder for Volumizer
		/// entries. The whole sequence is validated first. If no Publication is listed, one is
		/// appended for the last task, and then a macro is built over everything.
		/// </summary>
		private string ProcessTaskInfoCommandSequence(Taskinfo taskInfo, int progId)
		{
			TraceLog.WriteInformation((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Receive TaskInfoCommand with Sequence");

			DirectoryInfo sourceDir = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.SourceDirectory.Path);
			DirectoryInfo destination = new DirectoryInfo(taskInfo.Script.TaskQueue.Plugin.Output.Root);
			DirectoryInfo temporaryDirectory = new DirectoryInfo(TaskQueuePath.TempDataPath);

			if (!CheckTaskQueueSequence(sourceDir, taskInfo.Sequence))
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: invalid sequence");
				return "Invalid TaskInfoSequence";
			}

			bool publicationAdded = false;
			Dictionary<string, TaskQueueDatabase.tabletypeTaskTableTask> CreatedTasks = new Dictionary<string, TaskQueueDatabase.tabletypeTaskTableTask>();
			TaskQueueDatabase.tabletypeTaskTableTask taskCreated = null;
			// Validation has ensured that task dependencies name earlier entries, so those tasks
			// are already in CreatedTasks when a later entry is built.
			foreach (string taskName in taskInfo.Sequence.NameValues.AllKeys)
			{
				string[] dependencyNames = GetTaskNameListFromText(taskInfo.Sequence.NameValues[taskName]);
				List<TaskQueueDatabase.tabletypeTaskTableTask> dependencyTasks = new List<TaskQueueDatabase.tabletypeTaskTableTask>();

				// Names that are not found are skipped silently. This lets a Publication's
				// optional second value be a subfolder name rather than a task. Volumizer values
				// are folder names and are not looked up.
				if (!taskName.StartsWith("Volumizer"))
				{
					foreach (string strTask in dependencyNames)
					{
						// get dependancy
						if (CreatedTasks.ContainsKey(strTask))
						{
							dependencyTasks.Add(CreatedTasks[strTask]);
						}
					}
				}

				// Command analyze
				if (taskName.StartsWith("Volumizer"))
				{
					// The Volumizer3DObject prefix marks a static volume. The value is a subfolder
					// of the source folder: Volumizer_1 = scanA reconstructs sourceDir\scanA.
					bool isStaticVolume = taskName.StartsWith("Volumizer3DObject");
					taskCreated = VolumizerRequest.CreateTaskReconstruction(new DirectoryInfo(sourceDir.FullName + "\\" + dependencyNames[0]), temporaryDirectory, taskInfo.PriorityLevel, isStaticVolume);
				}
				else if (taskName.StartsWith("Stitcher"))
				{
					taskCreated = StitcherRequest.CreateTaskStitcher(dependencyTasks, temporaryDirectory, taskInfo.PriorityLevel);
				}
				else if (taskName.StartsWith("Segmentation"))
				{
					// Segmentation uses only its first dependency; any further names are ignored.
					taskCreated = SegmentationRequest.CreateTaskSegmentation(dependencyTasks[0], temporaryDirectory, taskInfo.PriorityLevel);
				}
				else if (taskName.StartsWith("Registration"))
				{
					taskCreated = RegistrationRequest.CreateTaskRegistration(Schema, dependencyTasks, temporaryDirectory, taskInfo.PriorityLevel);
				}
				else if (taskName.StartsWith("Publication"))
				{
					// A value such as "Stitcher_1, upper" publishes Stitcher_1 and passes upper as
					// the subfolder argument. With one name the subfolder is empty.
					string subDir = "";
					if (dependencyNames.Length > 1)
					{
						subDir = dependencyNames[1];
					}

					taskCreated = PublicationRequest.CreateTaskPublication(Schema, dependencyTasks[0], destination, taskInfo.PriorityLevel, subDir);
				}
				else
				{
					TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence: Unknown type of task", taskName);
					taskCreated = null;
				}

				if (taskCreated == null)
				{
					TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create task failed");
					return "Invalid TaskInfo";
				}

				// Check if any publication has been added after the process
				if (TaskQueueDatabase.tasktypeenum.Publication == taskCreated.Type)
				{
					publicationAdded = true;
				}

				// Keys are the sequence names, which is how later entries find their dependencies.
				CreatedTasks.Add(taskName, taskCreated);
			}

			// With no Publication task created, the last task built is published. It is stored as
			// Publication_0 so that the macro covers it too.
			if (!publicationAdded)
			{
				taskCreated = PublicationRequest.CreateTaskPublication(Schema, taskCreated, destination, taskInfo.PriorityLevel, "");
				if (taskCreated == null)
				{
					TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: create Publication task failed");
					return "Invalid TaskInfo";
				}

				CreatedTasks.Add("Publication_0", taskCreated);
			}

			List<Guid> dependencies = new List<Guid>();
			foreach (TaskQueueDatabase.tabletypeTaskTableTask task in CreatedTasks.Values)
			{
				dependencies.Add(new Guid(task.Uid));
			}

			taskCreated = Schema.CreateMacroTask(dependencies, taskInfo.PriorityLevel);
			if (taskCreated == null)
			{
				TraceLog.WriteError((int)MessageId.Requests, (int)Verbose.V0, "TaskInfoRequest", "Command failed: Failed to create Macro task");
				return "Invalid TaskInfo";
			}

			Task reply = new Task();
			reply.TaskId = taskCreated.Key;

			return ResponseBuilder<Task>.Serialize("taskqueue", reply);
		}

		/// <summary>
		/// Splits a comma-separated value into trimmed names: " a , b" gives a and b. An empty
		/// value gives one empty name, never an empty array.
		/// </summary>
		private string[] GetTaskNameListFromText(string text)
		{
			string[] arr = text.Split(",".ToCharArray());
			string[] ret = new string[arr.Length];
			for (int i = 0; i < arr.Length; i++)
			{
				ret[i] = arr[i].Trim();
			}

			return ret;
		}

		/// <summary>
		/// Check if the sequence command is correct
		/// </summary>
		/// <param name="SourceDir"></param>
		/// <param name="sequence"></param>
		/// <returns></returns>
		private bool CheckTaskQueueSequence(DirectoryInfo SourceDir, Sequence sequence)
		{
			// Entries are checked in listed order, and each may only reference names accepted
			// before it, so no task can depend on itself or on a later one. The first failing
			// entry returns false; all failures are logged except Publication errors.
			if (sequence.NameValues.AllKeys.Length == 0)
			{
				TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence", "No Task in sequence");
				return false;
			}

			List<string> taskNameList = new List<string>();

			int i;
			for (i = 0; i < sequence.NameValues.AllKeys.Length; i++)
			{
				string taskNameObj = sequence.NameValues.AllKeys[i];
				string taskDependencyText = sequence.NameValues[taskNameObj];
				string[] dependencyNames = GetTaskNameListFromText(taskDependencyText);

				// A Volumizer entry needs exactly one value, naming an existing subfolder of
				// SourceDir; that is the folder later reconstructed.
				if (taskNameObj.StartsWith("Volumizer"))
				{
					if (1 != dependencyNames.Length)
					{
						TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence: Invalid list of parameters", taskNameObj);
						return false;
					}
					if (!Directory.Exists(SourceDir.FullName + "\\" + dependencyNames[0]))
					{
						TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence: Invalid directory in task definition", taskNameObj);
						return false;
					}
				}
				else if (taskNameObj.StartsWith("Publication"))
				{
					// The first name is the published task, which must come earlier in the sequence.
					if (dependencyNames.Length > 2 || !taskNameList.Contains(dependencyNames[0]))
					{
						return false;
					}
				}
				else if (taskNameObj.StartsWith("Stitcher") || taskNameObj.StartsWith("Segmentation") || taskNameObj.StartsWith("Registration"))
				{
					// Every listed name must appear earlier, compared case-sensitively. An empty
					// value yields one empty name, which never matches, so these kinds need at
					// least one dependency. Example: Stitcher_1 = Volumizer_1, Volumizer_2 passes
					// only if both Volumizer entries come first.
					foreach (string dependency in dependencyNames)
					{
						if (!taskNameList.Contains(dependency))
						{
							TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence: Dependancy error in task definition", taskNameObj);
							return false;
						}
					}
				}
				else
				{
					TraceLog.WriteError((int)MessageId.RequestSequence, (int)Verbose.V1, "RequestSequence: Unknown type of task", taskNameObj);
					return false;
				}

				taskNameList.Add(taskNameObj);
			}

			return true;
		}

		/// <summary>
		/// Removes, in place, each directory whose name lacks the filter as a substring, comparing
		/// case-insensitively under the current culture. For example, the filter maxilla keeps
		/// Maxillary_1 and drops Mandible_1.
		/// </summary>
		static private void FilterByName(List<DirectoryInfo> directories, string filter)
		{
			directories.RemoveAll(d => d.Name.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) == -1);
		}
		#endregion
	}
}
