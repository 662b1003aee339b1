namespace Velbetor {
    using System.Runtime.InteropServices;

    // Native memory for the buffers that the wrappers in Camlib hand to camLib.dll.
    internal static unsafe class Module1 {

        public static void* malloc(uint size) {
            return NativeMemory.Alloc(size);
        }

        public static void free(void* ptr) {
            NativeMemory.Free(ptr);
        }
    }
}
