/*
 * Wraps a value behind a private lock, so each single get or set from any thread reads or writes
 * it whole. The typed subclasses only set an initial value.
 */
namespace TaskQueue.Common.Utils
{
  public class SafeValue<T>
  {
    protected T t = default(T);
    private object locker = new object();
    public SafeValue()
    {
    }

    /// <summary>
    /// Each access is atomic on its own, but x.Value = x.Value + 1 is two separate locked steps.
    /// Two threads doing this can lose an increment.
    /// </summary>
    public T Value
    {
      get
      {
        lock (locker)
        {
          return t;
        }
      }

      set
      {
        lock (locker)
        {
          t = value;
        }
      }
    }

    /// <summary>
    /// Returns the current value. A null src throws a NullReferenceException.
    /// </summary>
    public static implicit operator T(SafeValue<T> src)
    {
      return src.Value;
    }
  }

  public class SafeBoolean : SafeValue<bool>
  {
    public SafeBoolean(bool value)
    {
      this.Value = value;
    }
  }

  public class SafeInteger : SafeValue<int>
  {
    public SafeInteger(int value)
    {
      this.Value = value;
    }
  }

  public class SafeDouble : SafeValue<double>
  {
    public SafeDouble(double value)
    {
      this.Value = value;
    }
  }

  public class SafeString : SafeValue<string>
  {
    public SafeString() : this(string.Empty) { }

    /// <summary>
    /// Each call returns a new instance, so callers never share one.
    /// </summary>
    public static SafeString Empty { get { return new SafeString(); } }

    public SafeString(string value)
    {
      this.Value = value;
    }
  }
}
