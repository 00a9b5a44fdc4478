namespace TaskQueueImport.Commands
{
    /// <summary>
    /// Each getter calls XmlCommandsHelper.GetFileContent on every access, so this class holds no
    /// command text of its own.
    /// </summary>
    public static class ManagementCommand
    {
        #region Commands from IO

        public static string QueueResume
        {
            get
            {
                return XmlCommandsHelper.GetFileContent("QueueResume.xml");
            }
        }

        public static string QueueSuspend
        {
            get
            {
                return XmlCommandsHelper.GetFileContent("QueueSuspend.xml");
            }
        }

        public static string QueueStatus
        {
            get
            {
                return XmlCommandsHelper.GetFileContent("QueueStatus.xml");
            }
        }

        #endregion
    }
}
