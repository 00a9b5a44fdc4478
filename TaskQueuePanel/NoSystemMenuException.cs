/*
 * Defines a parameterless exception type with no message or extra data.
 */
using System;
using System.Windows.Forms;

public class NoSystemMenuException : Exception
{
    public NoSystemMenuException()
    {

    }
}
