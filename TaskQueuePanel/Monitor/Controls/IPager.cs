/*
 * Pager contract exposing page count, current page, page selection and a change event that passes
 * the pager itself.
 */
namespace TaskQueue.Monitor.Controls {
	public interface IPager {
		void SelectPage(int runningPage);
		event PageChangeHandler PageChanged;
		int PageCount { get; set; }
		int PageCurrent { get; set; }
	}

	public delegate void PageChangeHandler(IPager sender, PageChangeEventArgs args);
}
