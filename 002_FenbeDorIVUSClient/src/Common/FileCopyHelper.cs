/*
 * Copies files on thread-pool tasks and swallows every copy error, so callers learn nothing about
 * files that failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenbeDor.IVUS.Client.Common
{
    public static class FileCopyHelper
    {
        public static async Task CopyManyAsync(IEnumerable<string> sourceFullFileNames, string desPath)
        {
            List<Task> tasks = new List<Task>();
            foreach (var item in sourceFullFileNames)
            {
                // Each file gets its own task, and all of them run in parallel. A null or empty
                // entry is skipped. An existing destination makes FileInfo.CopyTo throw; the catch
                // drops that error, so the existing file is left untouched.
                tasks.Add(Task.Run(() =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(item))
                            return;
                        string fileName = Path.GetFileName(item);
                        string desFullName = Path.Combine(desPath, fileName);
                        System.IO.FileInfo fileInfo = new(item);
                        fileInfo.CopyTo(desFullName);
                    }
                    catch (Exception)
                    {

                    }
                }));
            }
            await Task.WhenAll(tasks);
        }
        public static async Task CopyAsync(string sourceFullFileName, string desPath)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (string.IsNullOrEmpty(sourceFullFileName))
                        return;
                    string extension = Path.GetExtension(sourceFullFileName);
                    // desPath is a full target name without an extension, and the source's
                    // extension is appended to it. Copying a.mp4 to out/case1 writes
                    // out/case1.mp4.
                    string desFullName = desPath + extension;
                    System.IO.FileInfo fileInfo = new(sourceFullFileName);
                    fileInfo.CopyTo(desFullName);
                }
                catch (Exception)
                {

                }
            });
        }
    }
}
