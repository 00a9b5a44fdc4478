namespace TaskQueue.Plugin.Utils{

	using System;
	using System.IO;
	using System.Threading;
	
	using TaskQueue.Common.Utils;

	public class DirectoryUtil
	{
		/// <summary>
		/// Try to rename the directory
		/// </summary>
		/// <param name="source">The origin</param>
		/// <param name="target">the destination</param>
		/// <returns>True if it is successful othewise false</returns>
		public static bool RenameDirectoryWithRetry(string source, string target)
		{
			bool bSuccess = false;
			int retry = 0;

			// Equal paths count as success and no move is tried.
			if (source == target)
			{
				return true;
			}

			// Try to move the directory 5 times sleeping for 2 seconds
			for (retry = 0; retry < 5 && bSuccess == false; retry++)
			{
				try
				{
					Directory.Move(source,target);
							
					//Make sure we don't exit before the directory rename takes place
					for (int i = 0; i < 10; ++i)
					{
						if (Directory.Exists(target))
						{
							bSuccess = true;
							break;
						}
						Thread.Sleep(500);
					}
				}
				catch (Exception)
				{
					Thread.Sleep(2000);
				}
			}
			return bSuccess;
		}
	}
}
