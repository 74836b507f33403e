// Stand-in for UnityEngine.Profiling and its memory snapshots: the figures are the .NET runtime's own
// (managed heap, process working set); a snapshot is a text file of those figures and the live objects.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);

        public static long GetTotalReservedMemoryLong()
        {
            using Process process = Process.GetCurrentProcess();
            return process.WorkingSet64;
        }
    }
}

namespace UnityEngine.Profiling.Memory.Experimental
{
    [Flags]
    public enum CaptureFlags : uint
    {
        ManagedObjects = 1,
        NativeObjects = 2
    }

    public static class MemoryProfiler
    {
        /// <summary>Writes the snapshot file at the path; finishCallback(path, success) runs on the next frame, as Unity calls it later.</summary>
        public static void TakeSnapshot(string path, Action<string, bool> finishCallback, CaptureFlags captureFlags = CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects)
        {
            bool ok;
            try
            {
                var lines = new[]
                {
                    "captureFlags: " + captureFlags,
                    "managedHeapBytes: " + GC.GetTotalMemory(false),
                    "reservedBytes: " + Profiler.GetTotalReservedMemoryLong(),
                    "gcCollections: " + string.Join(",", Enumerable.Range(0, GC.MaxGeneration + 1).Select(GC.CollectionCount))
                }.Concat(Resources.FindObjectsOfTypeAll<Object>().GroupBy(o => o.GetType().FullName).OrderBy(g => g.Key).Select(g => g.Key + ": " + g.Count()));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllLines(path, lines);
                ok = true;
            }
            catch (IOException e)
            {
                Debug.LogException(e);
                ok = false;
            }
            if (finishCallback != null)
                EngineLoop.Post(() => finishCallback(path, ok));
        }
    }
}
