// Stand-in for TriLib's file-dialog fork (TriLibCore.SFB): asynchronous native dialogs answering with ItemWithStream lists.
// No window opens: the answer is the one queued with SFB.StandaloneFileBrowser.Answer(); a cancelled dialog hands one empty item.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TriLibCore.SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class ItemWithStream
    {
        public string Name { get; set; }

        public bool HasData => !string.IsNullOrEmpty(Name);
    }

    public static class StandaloneFileBrowser
    {
        static IList<ItemWithStream> Take(bool multiselect)
        {
            string[] paths = global::SFB.StandaloneFileBrowser.Take(multiselect);
            return paths.Length == 0 ? new List<ItemWithStream> { new ItemWithStream() } : paths.Select(path => new ItemWithStream { Name = path }).ToList();
        }

        public static void OpenFilePanelAsync(string title, string directory, ExtensionFilter[] extensions, bool multiselect, Action<IList<ItemWithStream>> cb) => cb?.Invoke(Take(multiselect));

        public static void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<IList<ItemWithStream>> cb) => cb?.Invoke(Take(multiselect));
    }
}
