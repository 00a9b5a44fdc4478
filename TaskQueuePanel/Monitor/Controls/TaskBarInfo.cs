/*
 * Asks the Windows shell where the taskbar sits, how thick it is and whether it auto-hides, and
 * exposes the answers as static properties. Each property calls GetTaskBarInfo again, and no state
 * is kept between calls. GetTaskBarInfo sends two SHAppBarMessage requests: one for the taskbar
 * rectangle and edge, then one for its state. Width and Height return the taskbar thickness minus
 * one, but only when the bar is on the right or bottom edge and is not auto-hidden. In every other
 * case they return 0.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskQueue.Monitor.Controls
{
    /// <summary>
    /// 取得windows系统參數
    /// </summary>
    internal class TaskBarInfo
    {
        #region struct

        /// <summary>
        /// Screen rectangle filled in by the shell, in pixels, with fields in the native left, top,
        /// right, bottom order.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        /// <summary>
        /// Mirrors the shell APPBARDATA layout field for field; cbSize is set to the struct's size
        /// before every call, as the shell asks.
        /// </summary>
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }
        /// <summary>
        /// Message codes passed as dwMessage; only ABM_GETTASKBARPOS and ABM_GETSTATE are sent by
        /// this class.
        /// </summary>
        private enum ABMsg
        {
            ABM_NEW = 0,
            ABM_REMOVE = 1,
            ABM_QUERYPOS = 2,
            ABM_SETPOS = 3,
            ABM_GETSTATE = 4,
            ABM_GETTASKBARPOS = 5,
            ABM_ACTIVATE = 6,
            ABM_GETAUTOHIDEBAR = 7,
            ABM_SETAUTOHIDEBAR = 8,
            ABM_WINDOWPOSCHANGED = 9,
            ABM_SETSTATE = 10
        }
        /// <summary>
        /// Values the shell writes into uEdge for ABM_GETTASKBARPOS; GetTaskBarInfo maps them onto
        /// TaskBarEdge.
        /// </summary>
        private enum ABEdge
        {
            ABE_LEFT = 0,
            ABE_TOP = 1,
            ABE_RIGHT = 2,
            ABE_BOTTOM = 3
        }
        /// <summary>
        /// State values returned by ABM_GETSTATE; 3 is the auto-hide and always-on-top flags
        /// combined.
        /// </summary>
        private enum ABState
        {
            ABS_MANUAL = 0,
            ABS_AUTOHIDE = 1,
            ABS_ALWAYSONTOP = 2,
            ABS_AUTOHIDEANDONTOP = 3
        }

        /// <summary>
        /// 工作臺位置
        /// </summary>
        private enum TaskBarEdge
        {
            /// <summary>
            /// 底部
            /// </summary>
            Bottom,
            /// <summary>
            /// 頂部
            /// </summary>
            Top,
            /// <summary>
            /// 左邊
            /// </summary>
            Left,
            /// <summary>
            /// 右邊
            /// </summary>
            Right
        }
        #endregion
       
        #region DllImport

        /// <summary>
        /// The return value is ignored for ABM_GETTASKBARPOS and read as the state for
        /// ABM_GETSTATE.
        /// </summary>
        [DllImport("SHELL32", EntryPoint = "SHAppBarMessage", CallingConvention = CallingConvention.StdCall)]
        private static extern uint SHAppBarMessage(int dwMessage, ref APPBARDATA pData);
        #endregion

        #region 屬性

        /// <summary>
        /// 任務欄是否自動隱藏
        /// </summary>
        public static bool IsAutoHide
        {
            get
            {
                // These starting values are always overwritten, because GetTaskBarInfo assigns
                // every out parameter.
                TaskBarEdge taskBarEdge = TaskBarEdge.Bottom;
                int height = 0;
                bool autoHide = false;
                GetTaskBarInfo(out taskBarEdge, out height, out autoHide);
                return autoHide;

            }
        }

        /// <summary>
        /// 取得windows客戶區的寬度
        /// </summary>
        public static int Width
        {
            get
            {
                TaskBarEdge taskBarEdge = TaskBarEdge.Bottom;
                int height = 0;
                bool autoHide = false;
                GetTaskBarInfo(out taskBarEdge, out height, out autoHide);
                // Example: a right-edge bar with rc.left=1880 and rc.right=1920 gives 40, so Width
                // returns 39.
                height--;
                // Taskbars on the left, top or bottom edge make Width return 0.
                if (taskBarEdge != TaskBarEdge.Right)
                {
                    height = 0;
                }
                else if (autoHide == true)
                {
                    height = 0;
                }
                return height;
            }
        }
        /// <summary>
        /// 取得windows客戶區的高度
        /// </summary>
        public static int Height
        {
            get
            {
                TaskBarEdge taskBarEdge = TaskBarEdge.Bottom;
                int height = 0;
                bool autoHide = false;
                GetTaskBarInfo(out taskBarEdge, out height, out autoHide);
                // Example: a bottom bar with rc.top=1040 and rc.bottom=1080 gives 40, so Height
                // returns 39.
                height--;
                // A taskbar on the top edge gives 0 here, just like the left and right edges.
                if (taskBarEdge != TaskBarEdge.Bottom)
                {
                    height = 0;
                }
                else if (autoHide == true)
                {
                    height = 0;
                }
                return height;
            }
        }
        #endregion

        #region GetTaskBarInfo
        /// <summary>
        /// 獲取任務臺信息
        /// </summary>
        /// <param name="taskBarEdge"></param>
        /// <param name="height"></param>
        /// <param name="autoHide"></param>
        private static void GetTaskBarInfo(out TaskBarEdge taskBarEdge, out int height, out bool autoHide)
        {
            // Fresh zeroed struct; cbSize must hold the marshalled size before the shell call.
            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);
            // Fallbacks used when the shell reports an edge outside the four known values.
            height = 0;
            taskBarEdge = TaskBarEdge.Bottom;
            autoHide = false;

            SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);
            switch (abd.uEdge)
            {
                case (int)ABEdge.ABE_BOTTOM:
                    taskBarEdge = TaskBarEdge.Bottom;
                    height = abd.rc.bottom - abd.rc.top;
                    break;
                case (int)ABEdge.ABE_TOP:
                    taskBarEdge = TaskBarEdge.Top;
                    // Top edge uses rc.bottom alone, which equals the bar's thickness when rc.top
                    // is 0.
                    height = abd.rc.bottom;
                    break;
                case (int)ABEdge.ABE_LEFT:
                    taskBarEdge = TaskBarEdge.Left;
                    // For a vertical bar the thickness is the rectangle's width.
                    height = abd.rc.right - abd.rc.left;
                    break;
                case (int)ABEdge.ABE_RIGHT:
                    taskBarEdge = TaskBarEdge.Right;
                    height = abd.rc.right - abd.rc.left;
                    break;
                default:
                    break;
            }

            // The struct is reset so the state query gets cleared fields apart from cbSize.
            abd = new APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);
            uint infoReturned = SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd);
            // An unrecognised state value leaves autoHide at the false set above.
            switch (infoReturned)
            {
                case (int)ABState.ABS_ALWAYSONTOP:
                    autoHide = false;
                    break;
                case (int)ABState.ABS_AUTOHIDE:
                    autoHide = true;
                    break;
                case (int)ABState.ABS_AUTOHIDEANDONTOP:
                    autoHide = true;
                    break;
                case (int)ABState.ABS_MANUAL:
                    autoHide = false;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
