/*
 * Declares the two shapes a dot can take: square or disc.
 */
using System.Windows.Forms;

namespace TaskQueue.Monitor.Controls
{
    public enum DotShape
    {
        Square,
        Disc
    }
}
