/*
 * Chooses how a task of a given type is created. The four known types run as a GenericTask with a
 * fixed plugin name; any other type goes to the plugin library's TaskFactory by type name.
 */
using TaskQueue.Plugins.Tasks;
using TaskQueue.Utils;
using TaskQueue.Interface.Plugins;



namespace TaskQueue.Tasks
{
    public class TaskFactory
    {
        public static void DestroyTask( ref ITask task )
        {
            // GenericTask instances are left alone. Only tasks from the plugin library are
            // destroyed through that library.
            if( !( task is GenericTask ) )
                Plugins.Tasks.TaskFactory.DestroyTask( ref task );
        }

        public static ITask CreateTaskByType( TaskQueueDatabase.tasktypeenum taskType, string args, TaskQueueDatabase.pluginparamtype taskParam )
        {
            ITask task = null;
            // Empty args yield no task. A null args string is not equal to string.Empty, so it
            // continues past this check.
            if( string.Empty == args ) return task;

            string pluginName = string.Empty;
            switch( taskType )
            {
                case TaskQueueDatabase.tasktypeenum.Reconstruction:
                    // Object reconstruction picks a separate plugin; this only applies when the
                    // parameter really is a reconstruction. A null parameter ends in a null task.
                    if ( taskParam != null && taskParam.IsReconstruction && taskParam.Reconstruction.Volumizer.Init.ObjectRecons ) pluginName = "TaskVolumizer3DObject";
                    else pluginName = "TaskVolumizer";
                    break;
                case TaskQueueDatabase.tasktypeenum.Stitch:
                    pluginName = "TaskStitcher";
                    break;
                case TaskQueueDatabase.tasktypeenum.Segmentation:
                    pluginName = "TaskSegmentation";
                    break;
                case TaskQueueDatabase.tasktypeenum.Registration:
                    pluginName = "TaskRegistration";
                    break;
            }
            // A plugin name that is still empty means the type was not handled by the switch.
            if ( string.Empty == pluginName )
                task = Plugins.Tasks.TaskFactory.CreateTaskByType( taskType.ToString(), args ); // give taskType string
            else
                task = GenericTask.Create( pluginName, taskParam ); // give plugin name        

            // The original args become the task's Params, whichever factory created it.
            if( task != null ) task.Params = args;

            return task;
        }
    }
}
