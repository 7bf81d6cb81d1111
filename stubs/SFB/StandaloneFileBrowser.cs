// Stand-in for UnityStandaloneFileBrowser (gkngkc, namespace SFB): native file dialogs.
// No window opens: each dialog answers with the paths queued by Answer(), or with none (cancelled) when nothing is queued.
using System.Collections.Concurrent;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        static readonly ConcurrentQueue<string[]> answers = new ConcurrentQueue<string[]>();

        // Queues what the person picks in the next dialog opened (here or in TriLibCore.SFB); no paths = cancel.
        public static void Answer(params string[] paths) => answers.Enqueue(paths ?? new string[0]);

        internal static string[] Take(bool multiselect)
        {
            string[] paths = answers.TryDequeue(out string[] queued) ? queued : new string[0];
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) => Take(multiselect);

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect) => Take(multiselect);

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Take(false).FirstOrDefault() ?? "";
    }
}
