#region

using System;

#endregion

namespace TaskQueue.Utils
{
  public class EnumHelper<T>
  {
    /// <summary>
    /// Safe parsing enum string without any exceptions and returns false if it cant
    /// </summary>
    /// <param name="value"></param>
    /// <param name="e"></param>
    /// <param name="d"></param>
    /// <returns></returns>
    public static bool Parse(string value, out T e, T d)
    {
      bool parsed = false;
      // The default is assigned first so e holds it whenever parsing fails.
      e = d;
      try
      {
        // Enum.Parse is case-sensitive here and throws on null, empty or unknown names, and also
        // when T is not an enum; all of these return false.
        e = (T)Enum.Parse(typeof(T), value);
        parsed = true;
      }
      catch
      {
        parsed = false;
      }
      return parsed;
    }
  }
}
