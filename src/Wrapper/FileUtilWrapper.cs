/*
 * Forwards the file association check to FileUtil through an overridable instance method.
 */
using taldario.PDFCreator.Utilities;

namespace HotFolder.Wrapper
{
    public class FileUtilWrapper
    {
        public virtual bool FileAssocHasOpen(string fileAssoc)
        {
            return FileUtil.FileAssocHasOpen(fileAssoc);
        }
    }
}
