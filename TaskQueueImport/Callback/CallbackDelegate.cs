/*
 * Defines a callback signature that receives one text message.
 */
namespace TaskQueueImport.Callback
{
  public delegate void CallbackDelegate(string message);
}
