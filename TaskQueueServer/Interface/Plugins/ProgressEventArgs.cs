/*
 * Pairs a progress value with its cancelable source, so a progress handler can set Cancel through
 * it.
 */
namespace TaskQueue.Interface.Plugins
{
    /// <summary>
    /// Because of this attribute, the object held in the cancel field must also be serializable.
    /// </summary>
    [System.Serializable]
    public class ProgressEventArgs : System.EventArgs
    {
        private double progress;
        private ICancelable cancel;

        public ProgressEventArgs(double progress, ICancelable cancel)
        {
            this.progress = progress;
            this.cancel = cancel;
        }

        public double Progress
        {
            get { return progress; } set { progress = value; }
        }

        public ICancelable Cancel
        {
            get { return cancel; } set { cancel = value; }
        }
    }
}
