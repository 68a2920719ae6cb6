/*
 * Extracts the downloaded archive into the application folder on a worker thread and updates the
 * window's progress bar after each entry. Unzip runs UnzipArchive through Task.Run and returns its
 * Result. Any exception escaping that call becomes an error Result. UnzipArchive reads the archive
 * and install paths from MainWindow's static fields and writes each entry below the install
 * folder, overwriting existing files. DirectoryCopy recursively copies one folder tree into
 * another.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace PosterInstaller
{
    class Unziper
    {
        internal async Task<Result> Unzip(MainWindow window)
        {
            var res = new Result();

            try
            {
                // The lambda replaces res with UnzipArchive's own Result; if that call throws, the
                // original res is kept and marked as failed below.
                await Task.Run(() => res = UnzipArchive(window));
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorMessage = ex.Message;
            }

            return res;
        }

        private Result UnzipArchive(MainWindow window)
        {
            var res = new Result();
            int i = 0;
            int percentage = 0;
            int entriesCount = 0;

            try
            {
                var zipFileDestination = MainWindow.zipFileDestination;
                var destinationDir = MainWindow.appDir;

                // The bar belongs to the UI thread, so this worker touches it only through its
                // Dispatcher.
                var bar = window.dlProgressBar;

                // A trailing separator makes the later prefix check accept only paths inside this
                // folder, not a sibling folder whose name merely begins the same way.
                if (!destinationDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    destinationDir += Path.DirectorySeparatorChar;

                try
                {
                    using (ZipArchive archive = ZipFile.OpenRead(zipFileDestination))
                    {
                        entriesCount = archive.Entries.Count;
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            i++;
                            // Integer percentage of entries processed: entry 3 of 8 gives 3*100/8
                            // = 37. An empty archive never enters the loop, so the count is never
                            // divided by zero.
                            percentage = (i * 100 / entriesCount);
                            // Invoke waits until the UI thread has applied the value, so each
                            // update finishes before the next entry is handled.
                            bar.Dispatcher.Invoke(() => bar.Value = percentage);
                            // Gets the full path to ensure that relative segments are removed.
                            string destinationPath = Path.GetFullPath(Path.Combine(destinationDir, entry.FullName));
                            // An empty Name marks a directory entry, whose FullName ends in a
                            // slash, so only the folder is created. Files whose resolved path
                            // falls outside destinationDir are not extracted.
                            if (entry.Name.Length == 0)
                            {
                                Directory.CreateDirectory(destinationPath);
                            }
                            else
                            {
                                // For an entry in a subfolder, such as FullName docs/a.txt with
                                // Name a.txt, removing the name leaves docs/. That folder is
                                // created under the install folder before the file is written.
                                if (entry.Name != entry.FullName)
                                {
                                    // check if directory already exists
                                    var entryDirectory = entry.FullName.Replace(entry.Name, "");
                                    string entryDirectoryPath = Path.Combine(destinationDir, entryDirectory);
                                    if (!Directory.Exists(entryDirectoryPath))
                                        Directory.CreateDirectory(entryDirectoryPath);
                                }

                                // Ordinal match is safest, case-sensitive volumes can be mounted within volumes that
                                // are case-insensitive.
                                if (destinationPath.StartsWith(destinationDir, StringComparison.Ordinal))
                                    entry.ExtractToFile(destinationPath, true);
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    res.Error = true;
                    res.ErrorMessage = ex.Message;

                }

                res.Succes = true;
            }
            catch (Exception ex)
            {
                res.Error = true;
                res.ErrorMessage = ex.Message;
            }

            return res;
        }

        static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, MainWindow window)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            // A missing source throws DirectoryNotFoundException instead of returning a Result.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // Subdirectories are listed before the destination is created, so a new destination
            // nested inside the source is not copied into itself.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Existing files with the same name in the destination are overwritten.
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The recursion passes copySubDirs unchanged, so a true flag copies the whole
                    // tree below the source.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs, window);
                }
            }
        }

    }
}
