/*
 * Keeps a process-wide list of memory streams. GetMem returns the first one added and throws
 * ArgumentOutOfRangeException if none has been added yet.
 */
using System.Collections.Generic;
using System.IO;

namespace Talrotro.OfficeTools.MediaLibrary.Caching
{
    public static class MemoryStreamTester
    {
        private static List<MemoryStream> _mems = new List<MemoryStream>();

        public static void AddMem(MemoryStream mem)
        {
            _mems.Add(mem);
        }

        public static MemoryStream GetMem()
        {
            return _mems[0];
        }
    }
}
