namespace TaskQueue.Monitor.Data {
	/// <summary>
	/// TaskStatus status enumerator
	/// </summary>
	public enum TaskStatus {
	    /// <summary>
	    /// Each state is a separate bit, so masks can test several at once; Unknown is zero.
	    /// </summary>
	    Unknown = 0x0,
	    Waiting = 0x1,
	    Canceled = 0x2,
	    Working = 0x4,
	    Done = 0x8,
	    Error = 0x10,
	}

}
