/*
 * Copies a set of files into one fixed folder named VSAX3 under the system temp path and returns
 * where the first one landed. CopyToTempPath clears the folder through DeleteTempPath, creates it
 * again, then copies each pair into it: Item1 is the source path and Item2 the file name inside
 * the folder. The folder is shared by every call, so each call wipes what the previous one copied.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Mellano.VSAX3.BL.CrossFile
{
    public static class FileCopyService
    {
        public static string CopyToTempPath(List<Tuple<string, string>> xmlTuple)
        {
            var tempPath = Path.Combine(Path.GetTempPath(), "VSAX3");

            try
            {
                // An IOException while clearing is ignored and copying goes on. Any other
                // exception, such as a denied access, reaches the caller.
                if (Directory.Exists(tempPath)) DeleteTempPath(tempPath);
            }
            catch (IOException)
            {
            }
            catch
            {
                //Если произошла другая ошибка, то выбрасываем ее в функцию вызова
                throw;
            }

            Directory.CreateDirectory(tempPath);

            var mainPath = "";
            // File.Copy is called without overwrite, so it throws when a name is already in the
            // folder. That happens with two pairs sharing one Item2, or with a file that survived
            // the clearing above.
            foreach (var tuple in xmlTuple)
            {
                // Only the first pair sets the result. Path.Combine of the folder with an empty
                // name still gives the folder itself, so the string is never empty after one pair.
                // An empty list returns "".
                if (string.IsNullOrEmpty(mainPath)) mainPath = Path.Combine(tempPath, tuple.Item2);
                File.Copy(tuple.Item1, Path.Combine(tempPath, tuple.Item2));
            }

            return mainPath;
        }

        public static void DeleteTempPath(string tempPath)
        {
            try
            {
                var dir = new DirectoryInfo(tempPath);
                // Only files directly in the folder are deleted. A subfolder makes
                // Directory.Delete throw IOException, which is swallowed, and the folder is left
                // in place.
                foreach (var v in dir.GetFiles())
                {
                    File.Delete(v.FullName);
                }

                Directory.Delete(tempPath);
            }
            catch (IOException)
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
