/*
 * Keeps a static multicast event and raises it with a message; FireCall does nothing without
 * subscribers and swallows any handler exception, which also skips every handler after the one
 * that threw.
 */
namespace TaskQueueImport.Callback
{
    public class CallbackHandler
    {

        public static event CallbackDelegate Call;

        public static void Register(CallbackDelegate call)
        {
            Call += new CallbackDelegate(call);
        }

        public static void UnRegister(CallbackDelegate call)
        {
            Call -= new CallbackDelegate(call);
        }

        public static void FireCall(string message)
        {
            if (null == Call)
                return;

            try
            {
                Call(message);
            }
            catch
            {
            }
        }

    }
}
