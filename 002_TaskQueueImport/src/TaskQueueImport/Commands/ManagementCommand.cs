namespace TaskQueueImport.Commands
{
    /// <summary>
    /// Each getter calls XmlComandsHelper.GetFileContent on every access, so this class holds no
    /// command text of its own.
    /// </summary>
    public static class ManagementCommand
    {
        #region Commands from IO

        public static string QueueResume
        {
            get
            {
                return XmlComandsHelper.GetFileContent("QueueResume.xml");
            }
        }

        public static string QueueSuspend
        {
            get
            {
                return XmlComandsHelper.GetFileContent("QueueSuspend.xml");
            }
        }

        public static string QueueStatus
        {
            get
            {
                return XmlComandsHelper.GetFileContent("QueueStatus.xml");
            }
        }

        #endregion
    }
}
