/*
 * The registries' static constructors write logos and the LED profile once per process, relative
 * to the working folder: every test that touches a registry enters this one empty folder first.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class WorkingFolder
    {
        public static readonly string Root = Enter(Path.Combine(Path.GetTempPath(), "garralix-tests-" + Guid.NewGuid()));

        public static string Enter(string folder)
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
            return folder;
        }
    }
}
