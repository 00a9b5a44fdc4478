/*
 * Event data that carries one read-only page id, set in the constructor.
 */
using System;

namespace TaskQueue.Monitor.Controls
{
    public partial class PageChangeEventArgs:EventArgs
    {
        private int pageId=-1;
        public PageChangeEventArgs(int pageId)
        {
            this.pageId = pageId;
        }
        public int PageId
        {
            get { return pageId; }
        }
    }
}
