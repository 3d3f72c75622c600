/*
 * Checks that FileManager.MoveFile moves a file from the hot folder into the destination under the
 * same relative subfolders, takes a numbered name when the target name is already used, and
 * removes hot-folder subfolders once they are emptied while keeping the hot folder itself.
 */
using System.IO;
using Xunit;

namespace HotFolder.Tests
{
    public class FileManagerTests
    {
        [Fact]
        public void MoveFileKeepsTheSubPathAndRemovesEmptiedSubfolders()
        {
            using (var setup = new PdfCreatorSetup())
            {
                var hotFolder = setup.Folder("Hot");
                var destination = setup.Folder("Done");
                var fileManager = new FileManager(hotFolder);
                Directory.CreateDirectory(Path.Combine(hotFolder, "a", "b"));
                Directory.CreateDirectory(Path.Combine(destination, "a", "b"));
                File.WriteAllText(Path.Combine(hotFolder, "a", "b", "letter.txt"), "new");
                File.WriteAllText(Path.Combine(hotFolder, "a", "other.txt"), "other");
                // An existing "old" file at the target path makes the move pick another name
                // instead of overwriting it.
                File.WriteAllText(Path.Combine(destination, "a", "b", "letter.txt"), "old");
                File.WriteAllText(Path.Combine(hotFolder, "top.txt"), "top");

                fileManager.MoveFile(Path.Combine(hotFolder, "a", "b", "letter.txt"), destination);

                Assert.Equal("old", File.ReadAllText(Path.Combine(destination, "a", "b", "letter.txt")));
                // The moved file gets the first free numbered name, starting at 2, beside the kept
                // one.
                Assert.Equal("new", File.ReadAllText(Path.Combine(destination, "a", "b", "letter_2.txt")));
                // "b" held only letter.txt, so it goes; "a" stays because other.txt is still in
                // it.
                Assert.False(Directory.Exists(Path.Combine(hotFolder, "a", "b")));
                Assert.True(Directory.Exists(Path.Combine(hotFolder, "a")));

                fileManager.MoveFile(Path.Combine(hotFolder, "a", "other.txt"), destination);
                fileManager.MoveFile(Path.Combine(hotFolder, "top.txt"), destination);

                Assert.True(File.Exists(Path.Combine(destination, "a", "other.txt")));
                Assert.True(File.Exists(Path.Combine(destination, "top.txt")));
                // GetFileSystemEntries would throw if the hot folder had been deleted, so this
                // also proves the root survives while "a" was removed once other.txt left it.
                Assert.Empty(Directory.GetFileSystemEntries(hotFolder));
            }
        }
    }
}
