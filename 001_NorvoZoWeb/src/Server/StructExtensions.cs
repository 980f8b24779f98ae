/*
 * Converts structs to and from their marshalled byte form; DataContainer uses these methods to
 * turn its packet header into bytes and back.
 */
using System;
using System.Runtime.InteropServices;

namespace NorvoZo.Web.Server
{
    internal static class StructExtensions
    {
        /// <summary>
        /// Marshals the struct into newly allocated unmanaged memory and copies that memory into
        /// the result array; the memory is freed in finally even if marshalling throws.
        /// </summary>
        public static byte[] ToByteArray<T>(this T structure)
            where T : struct
        {
            int size = Marshal.SizeOf(structure);
            byte[] arrResult = new byte[size];

            IntPtr p = Marshal.AllocHGlobal(size);

            try
            {
                Marshal.StructureToPtr(structure, p, false);
                Marshal.Copy(p, arrResult, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }

            return arrResult;
        }

        public static T ToStructure<T>(this byte[] bytes)
            where T : struct
        {
            T result = new T();

            int size = Marshal.SizeOf(typeof(T));
            // Only the first SizeOf(T) bytes are used, so trailing payload bytes are ignored. They
            // are copied into a pinned array so that PtrToStructure reads from a fixed address.
            if (size > bytes.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(bytes), "Buffer is too short to contain a " + typeof(T).Name + ".");
            }

            byte[] data = new byte[size];
            Array.Copy(bytes, data, size);
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                result = (T)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                h.Free();
            }

            return result;
        }
    }
}
