/*
 * Reads and sets the current thread's name, and reports the operating system thread ID through a
 * kernel32 call.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Support
{
  public class Threads
  {
    [DllImport("kernel32.dll")]
    public static extern uint GetCurrentThreadId();

    public static string CurrentThreadName
    {
      get { return !string.IsNullOrEmpty(Thread.CurrentThread.Name) ? Thread.CurrentThread.Name : "unnamed"; }
      set { Thread.CurrentThread.Name = value; }
    }

    public static uint CurrentThreadID
    {
      get { return GetCurrentThreadId(); }
    }

    public static string CurrentThread
    {
      // {1} is used twice, so ID 4660 shows as "Thread 4660(0x1234)".
      get { return string.Format("[{0}] Thread {1}(0x{1:x})", DateTime.Now.ToLongTimeString(), GetCurrentThreadId()); }
    }
  }
}
