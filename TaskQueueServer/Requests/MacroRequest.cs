/*
 * Builds and holds macro commands. Create maps a parsed macro to a concrete request by its Name,
 * and the protected constructor keeps the macro so that subclasses can read it through Macro.
 */
using System;
using TaskQueue.Common.Utils;
using TaskQueue.Core;

namespace TaskQueue.Requests
{
	public abstract class MacroRequest : TaskRequestBase
	{
		#region Factory

		/// <summary>
		/// A null macro returns null. Name "TaskInfo" with a non-null Item gives a TaskInfoRequest.
		/// Any other name, or a missing Item, also returns null and logs a warning.
		/// </summary>
		public static MacroRequest Create(TaskQueueCommandSchema.macrotype macro)
		{
			MacroRequest request = null;
			if (macro == null)
			{
				return request;
			}

			switch (macro.Name)
			{
				case "TaskInfo":
					if (macro.Item != null)
					{
						request = new TaskInfoRequest(macro);
					}
					break;
			}

			if (request != null)
			{
				TraceLog.WriteVerbose((int)MessageId.RequestMacro, (int)Verbose.V1, "MacroRequest: Macro Created", macro.Name);
			}
			else
			{
				TraceLog.WriteWarning((int)MessageId.RequestMacro, (int)Verbose.V1, "MacroRequest: Unknown Macro", macro.Name);
			}

			return request;
		}

		#endregion

		TaskQueueCommandSchema.macrotype macro;
		protected TaskQueueCommandSchema.macrotype Macro
		{
			get { return macro; }
		}

		protected MacroRequest(TaskQueueCommandSchema.macrotype macro)
		{
			this.macro = macro;

			// A null macro throws here. A TaskInfoRequest therefore always has a macro to read.
			if (macro == null)
			{
				throw new NullReferenceException("invalid Macro Command");
			}
		}
	}
}
