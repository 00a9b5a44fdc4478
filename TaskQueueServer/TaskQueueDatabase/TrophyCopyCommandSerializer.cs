/*
 * A DataSerializer specialised for the database trophy type; it adds no members of its own.
 */
namespace TaskQueueDatabase
{
    public class TrophyCopyCommandSerializer : TaskQueue.Utils.DataSerializer<trophy>
    {
        #region Constructor
        public TrophyCopyCommandSerializer()
        {
        }
        #endregion
    }
}
