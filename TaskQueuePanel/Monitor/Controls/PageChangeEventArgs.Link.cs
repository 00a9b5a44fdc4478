/*
 * Adds settable URL and Label strings to the page-change event arguments.
 */
using System;
namespace TaskQueue.Monitor.Controls {
	public partial class PageChangeEventArgs : EventArgs {
		public String URL { set; get; }
		public String Label { set; get; }
	}
}
