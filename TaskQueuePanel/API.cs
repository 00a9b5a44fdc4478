/// <summary>
/// Names the Win32 system-command message and menu-item flag values as int enums, for
/// window-procedure and menu calls.
/// </summary>
public enum WindowMessages: int
{
    wmSysCommand =	0x112			,
}

public enum ItemFlags: int
{
    mfUnchecked		=0				,
    mfString		=0				,
    mfDisabled		=0x0002	 		,
    mfGrayed		=0x0001			,
    mfChecked		=0x0008			,
    mfPopup			=0x0010			,
    mfBarBreak		=0x0020			,
    mfBreak			=0x0040			,
    mfByPosition	=0x0400			,
    mfByCommand		=mfUnchecked	,
    mfSeparator		=0x0800			,
}
