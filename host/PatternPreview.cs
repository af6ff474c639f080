using System.IO;

namespace Host
{
    // The editor's "Show Preview" on a scale pattern generator.
    public static class PatternPreview
    {
        public static int Run(Options options, TextWriter output)
        {
            return 1;
        }
    }
}
