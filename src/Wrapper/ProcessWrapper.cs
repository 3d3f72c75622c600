/*
 * Wraps a process that is launched only when Start is called, behind overridable members.
 * HasExited is false before Start, and the wait and kill methods use the process that Start
 * stored, so Start must run first.
 */
using System;
using System.Diagnostics;

namespace HotFolder.Wrapper
{
    public class ProcessWrapper
    {
        private Process _process;

        public ProcessWrapper(ProcessStartInfo startInfo)
        {
            StartInfo = startInfo;
        }

        public ProcessStartInfo StartInfo { get; private set; }

        public virtual bool HasExited
        {
            get { return _process != null && _process.HasExited; }
        }

        public virtual void Start()
        {
            _process = Process.Start(StartInfo);
        }

        public virtual void WaitForExit(TimeSpan timeSpan)
        {
            // The timeout is cut down to whole milliseconds; for example, 1.5 seconds becomes
            // 1500.
            _process.WaitForExit((int)timeSpan.TotalMilliseconds);
        }

        public virtual void WaitForExit()
        {
            _process.WaitForExit();
        }

        public virtual void Kill()
        {
            _process.Kill();
        }
    }
}
