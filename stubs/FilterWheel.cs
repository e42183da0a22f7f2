// Stand-in for the maker's filter-wheel driver, which moves the wheel through the camera's port:
// it posts a move as [1, position] into the memory the camera driver's FilterShareMem reads.
using System;
using System.IO.MemoryMappedFiles;

namespace ASCOM.ZENRILIA
{
    public class FilterWheel
    {
        static readonly MemoryMappedFile map = MemoryMappedFile.CreateOrOpen("ZENRILIA_FilterShareMem", 4 * sizeof(int));

        public short Position
        {
            set
            {
                using (MemoryMappedViewAccessor accessor = map.CreateViewAccessor(0, 4 * sizeof(int)))
                {
                    accessor.Write(4, (int)value);
                    accessor.Write(0, 1);
                }
            }
        }
    }
}
