using System;
using System.Threading;
using System.Windows.Forms;

namespace Shared
{
    public static class Wait
    {
        /// <summary>
        /// Polls the condition (pumping this thread's window messages, so a worker's Invoke onto a
        /// control made here goes through) until it holds; false after the timeout.
        /// </summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 20000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > until)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
