using System.ComponentModel;
using System.Diagnostics;
using HotFolder.Factories;
using HotFolder.Wrapper;

namespace HotFolder.Tests
{
    /// <summary>
    /// Keeps the start info it is given and fails as a program that cannot be started does.
    /// </summary>
    internal class FailingProcessFactory : ProcessWrapperFactory
    {
        public ProcessStartInfo StartInfo { get; private set; }

        public override ProcessWrapper BuildProcessWrapper(ProcessStartInfo startInfo)
        {
            StartInfo = startInfo;
            throw new Win32Exception(2);
        }
    }
}
