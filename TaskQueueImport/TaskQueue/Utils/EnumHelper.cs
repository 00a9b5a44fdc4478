/*
 * Parses a string into enum T. On any failure it returns false and gives the default d instead of
 * throwing.
 */
using System;

namespace TaskQueue.Utils
{
  public class EnumHelper<T>
  {
    public static bool Parse(string value, out T e, T d)
    {
      bool success = false;
      e = d;
      try
      {
        e = (T)Enum.Parse(typeof(T), value);
        success = true;
      }
      catch
      {
        success = false;
      }
      return success;
    }
  }
}
