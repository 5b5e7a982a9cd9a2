using System;

namespace Brarovo.Front.Api.ComBumpBar.Example
{
    /// <summary>
    /// Does the Front host's part: creates the plug-in, keeps it running until Enter or the end of
    /// standard input, then disposes it.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            using (new ComBumpBarPlugin())
            {
                Console.ReadLine();
            }
        }
    }
}
