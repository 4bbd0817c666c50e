/*
 * Pairs a list of buffered sample sets with a separate effective-size count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class DataBuffering
    {
        public List<BufferObject> data_buffer;
        public int effective_size;
    }
}
