/*
 * Wraps one value behind a private lock so that reads and writes from different threads each see a
 * whole, completed assignment. The typed subclasses only add constructors that set a starting
 * value. The implicit conversion lets a wrapper stand where the bare value is expected.
 */
using System;

namespace TaskQueue.Common.Utils
{
  public class SafeValue<T>
  {
    protected T t = default( T );
    object locker = new object();

    public SafeValue()
    {
    }

    public T Value
    {
      get
      {
        T t1;
        lock ( this.locker )
        {
          t1 = t;
        }
        return t1;
      }
      set
      {
        lock ( this.locker )
        {
          t = value;
        }
      }
    }

    /// <summary>
    /// Reads through the locked getter, so a null src throws NullReferenceException.
    /// </summary>
    public static implicit operator T( SafeValue<T> src )
    {
      return src.Value;
    }
  }
	public class SafeBoolean : SafeValue<bool>
	{
		public SafeBoolean( bool value ) :
			base()
		{
			Value = value;
        }
    }

    public class SafeInteger : SafeValue<Int32>
    {
        public SafeInteger(int value) :
            base()
        {
            Value = value;
        }
    }

    public class SafeDouble : SafeValue<double>
    {
        public SafeDouble(double value) :
            base()
        {
            Value = value;
        }
    }

    public class SafeString : SafeValue<string> 
	{
        public static SafeString Empty { get { return new SafeString(); }}

		public SafeString()
			:
			this( string.Empty )
		{
		}

        public SafeString(string value)
            :
            base()
		{
            Value = value;
		}

	}
}
