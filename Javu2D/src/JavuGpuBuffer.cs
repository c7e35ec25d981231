/*
 * Wraps one Cloo buffer on the shared Compute context. It moves whole arrays or ranges between
 * host arrays and the device through Compute.Queue, with offsets and lengths counted in elements
 * of T.
 */
using System;
using Cloo;
namespace Javu2D {
    /// <summary>
    /// Memory on the GPU, update with Memorys functions.
    /// </summary>
    public class JavuGpuBuffer<T> where T : struct {
        /// <summary>
        /// Stays null after the parameterless constructor until CreateBuffer runs.
        /// </summary>
        public ComputeBuffer<T> Buffer;
        public int Count {
            get {
                // Truncates the long count to int; CountLong keeps the full value.
                return ( int ) Buffer.Count;
            }
        }
        public long CountLong {
            get {
                return Buffer.Count;
            }
        }
        public JavuGpuBuffer ( T[] data ) {
            Buffer = new ComputeBuffer<T> ( Compute.Context, ComputeMemoryFlags.ReadWrite | ComputeMemoryFlags.AllocateHostPointer | ComputeMemoryFlags.CopyHostPointer, data );
        }
        public JavuGpuBuffer () {

        }
        public void CreateBuffer ( T[] data ) {
            Buffer = new ComputeBuffer<T> ( Compute.Context, ComputeMemoryFlags.ReadWrite|ComputeMemoryFlags.CopyHostPointer, data );
        }
        public void UpdateBuffer ( T[] data ) {
            // Writes from element 0 without blocking; later commands on the in-order queue see the
            // new data.
            Compute.Queue.WriteToBuffer<T> ( data, Buffer, false, null );
        }
        public void UpdateBufferRange(T[] data,int offset,bool block=false)
        {
            // Copies all of data into the buffer starting at element offset. For example, 4 floats
            // with offset 8 fill elements 8 to 11.
            Compute.Queue.WriteToBuffer<T> ( data, Buffer, block, 0, offset, data.Length, null );
        }
        public void UpdateData ( ref T[] data, bool block = false ) {
            Console.WriteLine ( "Data Length:" + data.Length );
            // When block is false, data holds the result only after the queue finishes.
            Compute.Queue.ReadFromBuffer<T> ( Buffer, ref data, block, null );
        }
        public void UpdateDataRange ( ref T[] data, int offset,bool block=false ) {
            // Reads data.Length elements starting at buffer element offset into data, beginning at
            // index 0.
            Compute.Queue.ReadFromBuffer<T> ( Buffer, ref data, block, offset, 0, data.Length, null );
        }
    }
}
