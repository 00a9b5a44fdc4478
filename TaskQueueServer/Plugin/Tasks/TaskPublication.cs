namespace TaskQueue.Plugin.Tasks {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using TaskQueue.Utils;
	using TaskQueue.Common.Utils;
	using TaskQueue.Interface;
	using TaskQueue.Core;
	
	/// <summary>
	/// Copies PluginInputPath into PluginOutputPath through a temporary sibling folder, then swaps
	/// it in.
	/// </summary>
	public class TaskPublication: TaskBase {
		
		public override void Process() {
			FireStatusChanged(TaskStatusInternal.Starting);
			try {
				StringArgs args = StringUtils.XmlToNameValue(this.Params);
				string InputPath = args["PluginInputPath"];
				string OutputPath = args["PluginOutputPath"];
				string TempOutputPath;

				//To avoid unwanted exceptions when we publish the data, we create the data in a temporal directory 
				//(if we can't create the directories and the data, this handler should throw an exception) 
				//After this we will move the temp directory to the target
				if (OutputPath.Contains("_"))
				{					
					TempOutputPath = OutputPath.Substring(0, (OutputPath.LastIndexOf('_') + 1));
					TempOutputPath += "TEMP_";
					TempOutputPath += OutputPath.Substring(OutputPath.LastIndexOf('_') + 1);
				}else{
					TempOutputPath = OutputPath;
				}

				TraceLog.WriteInformation(0, (int)Verbose.V0, "TaskPublication", string.Format("Copying {0} into {1}",InputPath, OutputPath ));
				CopyDirectoryContents(InputPath, TempOutputPath);
				
				//If the temp output directory is not the original.. move the content
				if (!TempOutputPath.Equals(OutputPath))
				{
					// The existing target is deleted before the move, so for a short time neither
					// the old nor the new folder is present.
					if (Directory.Exists(OutputPath))
					{
						Directory.Delete(OutputPath, true);
					}
					TraceLog.WriteInformation(0, (int)Verbose.V0, "TaskPublication", string.Format("Renaming temp directory {0} into {1}", TempOutputPath, OutputPath ));
					
					TryToMoveTo(TempOutputPath, OutputPath);	
				}
			}
			catch(Exception ex) {
				TraceLog.WriteError(0, (int)Verbose.V0, "TaskPublication", string.Format("TaskPublication failed. Catch exception: {0}", ex.Message));
				FireStatusChanged(TaskStatusInternal.Error);
				throw new TaskException(ex.Message, 1);
			}

			FireProgress(1.0);
			FireStatusChanged(TaskStatusInternal.Done);
		}

		/// <summary>
		/// Empties the target first, then copies recursively. The target holds only the source
		/// contents, and CopyTo does not overwrite existing files.
		/// </summary>
		private static void CopyDirectoryContents(string strSourceDir ,string strTargetDir)
		{			
			DirectoryInfo objSourceDir = new DirectoryInfo(strSourceDir);
			DirectoryInfo objTargetDir = new DirectoryInfo(strTargetDir);
        
			//// If directory doesn't exist then create it
			if (objTargetDir.Exists == false)
			{
				objTargetDir.Create();
				objTargetDir.Refresh();
			}          
			//// Clean contents before copying
			foreach (FileInfo objTargetFile in objTargetDir.GetFiles())
			{
				objTargetFile.Delete();
			}
			foreach (DirectoryInfo objTargetSubDir in objTargetDir.GetDirectories())
			{
				objTargetSubDir.Delete(true);
			}
        
			//// Copy each sub-directories using recursive
			foreach (DirectoryInfo objSourceSubDir in objSourceDir.GetDirectories())
			{
				String sSubDir = Path.Combine(objTargetDir.ToString(), objSourceSubDir.Name);
				CopyDirectoryContents(objSourceSubDir.FullName, sSubDir);
			}
			//// Copy each files 
			foreach (FileInfo objSourceFile in objSourceDir.GetFiles())
			{
				String sFile = Path.Combine(objTargetDir.ToString(), objSourceFile.Name);
				objSourceFile.CopyTo(sFile);			
			}
		}
		
		/// <summary>
		/// Three retries after the first attempt, waiting 100, 1000, then 10000 ms. The fourth
		/// failure is thrown again.
		/// </summary>
		private static void TryToMoveTo(string strSourcePath ,string strTargetPath) {

			bool bCopyFinished = false;	
			int retryCount = 3;
			int timeout = 100;
			while(bCopyFinished == false)
			{	
				try
				{
					Directory.Move(strSourcePath, strTargetPath);
					bCopyFinished = true;
				}catch(Exception)
				{
					if(retryCount == 0)
					{
						throw; 
					}
					TraceLog.WriteWarning(0, (int)Verbose.V0, "TaskPublication", string.Format("Failed to move directory. Retry in {0} ms", timeout));
					retryCount -- ; 
					Thread.Sleep(timeout);
					timeout *= 10;		
				}
			}	
		}
	}
}
