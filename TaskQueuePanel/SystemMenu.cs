using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// The system menu of a window, to which the program adds its own commands; WndProc receives
/// them as wmSysCommand with the command id.
/// </summary>
public class SystemMenu
{
    [DllImport("user32.dll")]
    private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool InsertMenu(IntPtr hMenu, int position, int flags, int id, string text);

    private readonly IntPtr menu;

    private SystemMenu(IntPtr menu)
    {
        this.menu = menu;
    }

    /// <summary>Throws NoSystemMenuException where the window has no system menu.</summary>
    public static SystemMenu FromForm(Form form)
    {
        IntPtr menu;
        try
        {
            menu = GetSystemMenu(form.Handle, false);
        }
        catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
        {
            throw new NoSystemMenuException();
        }
        if (menu == IntPtr.Zero)
            throw new NoSystemMenuException();
        return new SystemMenu(menu);
    }

    public bool InsertSeparator(int position)
    {
        return InsertMenu(this.menu, position, (int)(ItemFlags.mfSeparator | ItemFlags.mfByPosition), 0, string.Empty);
    }

    public bool InsertMenu(int position, int id, string text)
    {
        return InsertMenu(this.menu, position, (int)(ItemFlags.mfString | ItemFlags.mfByPosition), id, text);
    }
}
