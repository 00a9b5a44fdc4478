/*
 * Builds tasks from a request name and parameter text. Every creation first unloads the static
 * plugin domain. Publication is built in this domain; the other known names are created inside a
 * new domain rooted at the plugins folder. DestroyTask disposes the task and unloads that domain
 * again.
 */
namespace TaskQueue.Plugins.Tasks {
	using System;
	using System.IO;
	using TaskQueue.Interface.Plugins;
	using TaskQueue.Common.Utils;

    public class TaskFactory : MarshalByRefObject {

		/// <summary>
		/// PluginDomain creates this lazily, and UnloadDomain sets it back to null.
		/// </summary>
		private static AppDomain pluginDomain;

		// infinite lease:
		public override object InitializeLifetimeService() {
			// A null lease means remoting never expires this object.
			return null;
		}

		private static string ProgramFilesx86() {
			if( 8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))) ) {
				return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
			}

			return Environment.GetEnvironmentVariable("ProgramFiles");
		}
				
		public static AppDomain PluginDomain
		{
			get
			{
				if (pluginDomain == null){
					string sBasePath = TaskQueuePath.CommonProgramFilesx86;
					sBasePath = Path.Combine(sBasePath, @"Fabrikam\Services\TaskQueue\Plugins");
					
					// not exactly a fast method to grab evidence, but it'll do for this example
					System.Security.Policy.Evidence DomainEvidence = AppDomain.CurrentDomain.Evidence;
					System.Security.Policy.Evidence NewDomainEvidence = new System.Security.Policy.Evidence(
						DomainEvidence);
				
					// The new domain copies the current evidence and uses the plugins folder as
					// its base directory.
					pluginDomain = AppDomain.CreateDomain("PluginDomain", NewDomainEvidence, sBasePath, string.Empty, false);
				}
				return pluginDomain;
			}
		}

		private static System.Reflection.Assembly pluginDomain_AssemblyResolve(object sender, ResolveEventArgs args )
		{
			System.Console.WriteLine(args.Name); 
			return null;
		}

		private static void pluginDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args )
		{
			System.Console.WriteLine(args.LoadedAssembly.FullName);
		}

		private static void UnloadDomain()
		{
			try
            {
                if (pluginDomain != null)
                {
					AppDomain.Unload(pluginDomain);
				}
			}
            catch
            {}
            finally
            {
                // This is cleared even when Unload throws, so the next PluginDomain read builds a
                // new domain.
                pluginDomain = null ; 
                GC.Collect(3);
            }
			
		}

		public static void DestroyTask(ref ITask task) {
			if(task is IDisposable) {
				(task as IDisposable).Dispose();
			}
			task = null;

            UnloadDomain();
		}

		public static ITask CreateTaskByType(string taskType, string args) {			
			//Clean everything up
			UnloadDomain();
			
			ITask task = null;
			// Only exactly empty text returns null early; null text is not caught here and
			// continues.
			if(string.Empty == args) {
				return task;
			}

			string strPlugInName = string.Empty;
			// Maps the request name to a plugin name; for example, "Stitch" selects TaskStitcher.
			// Unknown names leave the name empty, so CreateTaskByName returns null.
			switch(taskType)
			{
				case "Reconstruction":			
				strPlugInName = "TaskVolumizer";
				break;
				
				case "Stitch":
				strPlugInName = "TaskStitcher";
				break;
	
				case "Segmentation":
				strPlugInName = "TaskSegmentation";
				break;

				case "Registration":
				strPlugInName = "TaskRegistration";
				break;
				case "Publication":
				strPlugInName = "TaskPublication";
				break;
				
				case "Unknown":
				default:
				break;
			}			

			task = CreateTaskByName(strPlugInName);
			if(null != task) {
				task.Params = args;
			}
			return task;
		}

		private static ITask CreateTaskByName(string pluginName) {
			ITask task = null;
			try	{
				if(string.Empty != pluginName) {
					// Any other name creates TaskQueue.Plugin.<name> from the assembly of the same
					// name; for example, TaskVolumizer.
					if("TaskPublication" == pluginName) {
						task = new TaskQueue.Plugin.Tasks.TaskPublication();
					} else {
						task = PluginDomain.CreateInstanceAndUnwrap(pluginName, string.Format("TaskQueue.Plugin.{0}", pluginName)) as ITask;
					}
				}
			}
			catch(Exception ex)	{
				Console.WriteLine(ex.Message); 
				// The caller learns why no task was made.
				throw;
			}
			return task;
		}
    }
}
