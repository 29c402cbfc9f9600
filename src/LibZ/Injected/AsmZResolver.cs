using System;
using System.IO;
using System.Linq;
using System.Reflection;

// ReSharper disable InconsistentNaming
namespace LibZ.Injected
{
    /// <summary>
    /// Loads an assembly that the process can't find from the exe's manifest resources, where one
    /// is carried as "Name.dll".
    /// </summary>
    class AsmZResolver
    {
        public static void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly host = Assembly.GetExecutingAssembly();
            String file = new AssemblyName(args.Name).Name + ".dll";
            String resource = host.GetManifestResourceNames()
                .FirstOrDefault(name => name.EndsWith(file, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                return null;
            }

            using (Stream stream = host.GetManifestResourceStream(resource))
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return Assembly.Load(buffer.ToArray());
            }
        }
    }
}
