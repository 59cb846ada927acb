/*
 * Wraps a directory path, made absolute once in the constructor, and either creates it or copies
 * its whole tree into another folder, building every subdirectory first and then copying each file
 * into place.
 */
using System.IO;

namespace Intel.Deployment.Framework
{
    public class Folder
    {
        private readonly string fullname;

        public Folder(string fullname)
        {
            this.fullname = Path.GetFullPath(fullname);
        }

        public void Create()
        {
            Directory.CreateDirectory(fullname);
        }

        public string CopyTo(string destination)
        {
            var destFull = Path.GetFullPath(destination);
            Directory.CreateDirectory(destFull);

            // Create all of the directories
            foreach (var dirPath in Directory.GetDirectories(fullname, "*", SearchOption.AllDirectories))
            {
                // The source root is cut from each found path to get a relative path, e.g.
                // C:\a\src\sub with root C:\a\src becomes \sub, trimmed to sub, and then rebuilt
                // under the destination.
                Directory.CreateDirectory(Path.Combine(destFull, dirPath.Substring(fullname.Length).TrimStart(Path.DirectorySeparatorChar)));            
            }

            // Copy all the files & Replaces any files with the same name
            foreach (var newPath in Directory.GetFiles(fullname, "*", SearchOption.AllDirectories))
            {
                var name = newPath.Substring(fullname.Length).TrimStart(Path.DirectorySeparatorChar);
                File.Copy(newPath, Path.Combine(destFull, name), true);
            }

            return destFull;
        }
    }
}
