using System;
using System.IO.MemoryMappedFiles;

namespace ASCOM.ZENRILIA
{
    /// <summary>
    /// Memory shared with the filter-wheel driver, which moves the wheel through the camera's
    /// port. It holds 4 ints: [0] is the flag (1 = move requested), [1] the wheel position.
    /// </summary>
    public class FilterShareMem
    {
        const string MapName = "ZENRILIA_FilterShareMem";

        MemoryMappedFile map;
        MemoryMappedViewAccessor accessor;

        public void init_filter()
        {
            map = MemoryMappedFile.CreateOrOpen(MapName, 4 * sizeof(int));
            accessor = map.CreateViewAccessor(0, 4 * sizeof(int));
        }

        public void close_filter()
        {
            if (accessor != null)
                accessor.Dispose();
            if (map != null)
                map.Dispose();
            accessor = null;
            map = null;
        }

        public void get_filter_color(ref int[] color)
        {
            accessor.ReadArray(0, color, 0, 4);
        }

        // The flag is set back to 0 to acknowledge a move.
        public void set_filter_flag()
        {
            accessor.Write(0, 0);
        }
    }
}
