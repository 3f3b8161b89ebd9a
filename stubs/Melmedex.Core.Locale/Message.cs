// Stand-in for the host application's message formatting: composite format with the given arguments.
namespace Melmedex.Core.Locale
{
    using System.Globalization;

    public static class Message
    {
        public static string Format(string format, params object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}

namespace Melmedex.Core.Locale
{
    public static class TranslationFile
    {
        /// <summary>The shell shows the messages as written: there is no other language to load.</summary>
        public static void LoadTranslation(string name)
        {
        }
    }
}
