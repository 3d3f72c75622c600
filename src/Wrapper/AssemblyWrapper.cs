/*
 * Returns the folder that holds the executing assembly, through an overridable virtual method.
 */
using System.IO;
using System.Reflection;

namespace HotFolder.Wrapper
{
    public class AssemblyWrapper
    {
        public virtual string GetExecutingAssemblyLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
