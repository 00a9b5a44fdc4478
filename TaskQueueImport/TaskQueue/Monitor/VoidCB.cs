/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace TaskQueue.Monitor
{
  public delegate void VoidCB();
}
