/*
 * Defines the WPF application class, whose constructor runs the injected LibZ initializer.
 */
namespace DiscoveryApp {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {

        public App() {
            LibZ.Injected.LibZInitializer.Initialize();
        }
    }
}
