using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace TaskQueue.Utils
{
  /// <summary>
  /// Class to make a deep copy of objects
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class BinarySerializer<T>
  {
    public static T Clone(T t)
    {
      // BinaryFormatter requires T and everything it references to be marked Serializable,
      // otherwise Serialize throws.
      BinaryFormatter formatter = new BinaryFormatter();
      using (MemoryStream ms = new MemoryStream())
      {
        formatter.Serialize(ms, t);
        ms.Flush();
        // Rewind so Deserialize reads from the start of what was just written.
        ms.Position = 0;
        return (T)formatter.Deserialize(ms);
      }
    }
  }
}
