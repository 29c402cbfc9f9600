/*
 * Runs startup hooks only once: just the first call to Initialize, from any thread, goes on to run
 * the three steps in order.
 */
using System.Threading;

#pragma warning disable IDE0049, IDE1006

// ReSharper disable InconsistentNaming
namespace LibZ.Injected
{
    class LibZInitializer
    {
        static int _initialized;

        public static void Initialize()
        {
            // Exchange stores 1 and returns the old value, so only the caller that saw 0 proceeds.
            if (Interlocked.Exchange(ref _initialized, 1) != 0)
            {
                return;
            }
            InitializeAsmZ();
            InitializeLibZ();
            InitializeDecoders();
        }

        private static void InitializeAsmZ()
        {
            AsmZResolver.Initialize();
        }

        private static void InitializeLibZ()
        {
        }

        private static void InitializeDecoders()
        {
        }
    }
}
