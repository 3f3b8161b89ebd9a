// Stand-in for the host application's configuration.
namespace Melmedex.Utilities
{
    using System;

    public class ApplicationConfiguration
    {
        public static ApplicationConfiguration DefaultConfiguration { get; } = new ApplicationConfiguration();

        public bool IsRuntimeMono
        {
            get { return Type.GetType("Mono.Runtime") != null; }
        }
    }
}
