/*
 * Builds a named set of keyboard shortcuts and looks them up by name. Each shortcut pairs a Name
 * with an input binding path, plus optional Affectation and CommandLine text. Every new layout
 * gets a fresh Guid and 22 default shortcuts. The lookup and listing methods read the Shortcuts
 * list in its stored order.
 */
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataShortcutLayout
    {
        public Guid Id { get; set; }
        /// <summary>
        /// List of shortcuts for the layout.
        /// </summary>
        public List<Shortcut> Shortcuts { get; set; }



        /// <summary>
        /// Binding holds an input path string such as "&lt;Keyboard&gt;/numpad0". Affectation and
        /// CommandLine are set only through their properties, never by these constructors.
        /// </summary>
        public class Shortcut
        {
            public string Name { get; set; }
            public string Binding { get; set; }
            public string Affectation { get; set; }
            public string CommandLine { get; set; }

            public Shortcut() { }

            public Shortcut(string name, string binding)
            {
                Name = name;
                Binding = binding;
            }
        }

        /// <summary>
        /// Entries are added in a fixed order: numpad 0 to 9 at indexes 0 to 9, NumPadEnter at 10,
        /// NumPadPlus at 11, then digit keys 0 to 9 at indexes 12 to 21.
        /// </summary>
        public DataShortcutLayout()
        {
            Id = Guid.NewGuid();
            Shortcuts = new List<Shortcut>();
            Shortcuts.Add(new Shortcut("NumPad0", "<Keyboard>/numpad0"));
            Shortcuts.Add(new Shortcut("NumPad1", "<Keyboard>/numpad1"));
            Shortcuts.Add(new Shortcut("NumPad2", "<Keyboard>/numpad2"));
            Shortcuts.Add(new Shortcut("NumPad3", "<Keyboard>/numpad3"));
            Shortcuts.Add(new Shortcut("NumPad4", "<Keyboard>/numpad4"));
            Shortcuts.Add(new Shortcut("NumPad5", "<Keyboard>/numpad5"));
            Shortcuts.Add(new Shortcut("NumPad6", "<Keyboard>/numpad6"));
            Shortcuts.Add(new Shortcut("NumPad7", "<Keyboard>/numpad7"));
            Shortcuts.Add(new Shortcut("NumPad8", "<Keyboard>/numpad8"));
            Shortcuts.Add(new Shortcut("NumPad9", "<Keyboard>/numpad9"));
            Shortcuts.Add(new Shortcut("NumPadEnter", "<Keyboard>/numpadEnter"));
            Shortcuts.Add(new Shortcut("NumPadPlus", "<Keyboard>/numpadPlus"));
            Shortcuts.Add(new Shortcut("0", "<Keyboard>/0"));
            Shortcuts.Add(new Shortcut("1", "<Keyboard>/1"));
            Shortcuts.Add(new Shortcut("2", "<Keyboard>/2"));
            Shortcuts.Add(new Shortcut("3", "<Keyboard>/3"));
            Shortcuts.Add(new Shortcut("4", "<Keyboard>/4"));
            Shortcuts.Add(new Shortcut("5", "<Keyboard>/5"));
            Shortcuts.Add(new Shortcut("6", "<Keyboard>/6"));
            Shortcuts.Add(new Shortcut("7", "<Keyboard>/7"));
            Shortcuts.Add(new Shortcut("8", "<Keyboard>/8"));
            Shortcuts.Add(new Shortcut("9", "<Keyboard>/9"));
        }

        /// <summary>
        /// Matching uses ordinal, case-sensitive string equality. It returns the first shortcut
        /// with that name, or null if none matches.
        /// </summary>
        public Shortcut GetShortcut(string shortcutName)
        {
            return Shortcuts.Find((Shortcut shortcut) => { return shortcut.Name == shortcutName; });
        }

        public List<string> GetShortcutNameList()
        {
            List<string> shortcutNameList = new List<string>();
            foreach (Shortcut shortcut in Shortcuts)
            {
                shortcutNameList.Add(shortcut.Name);
            }
            return shortcutNameList;
        }

        /// <summary>
        /// Each entry reads "Name - Affectation". If Affectation is null, concatenation treats it
        /// as empty, which gives "NumPad0 - ".
        /// </summary>
        public List<string> GetShortcutAffectationList()
        {
            List<string> shortcutAffectationList = new List<string>();
            foreach (Shortcut shortcut in Shortcuts)
            {
                shortcutAffectationList.Add(shortcut.Name + " - " + shortcut.Affectation);
            }
            return shortcutAffectationList;
        }

        /// <summary>
        /// Returns -1 when no name matches. With the default list, "5" gives 17.
        /// </summary>
        public int GetShortcutIndex(string shortcutName)
        {
            return Shortcuts.FindIndex((Shortcut shortcut) => { return shortcut.Name == shortcutName; });
        }
    }
}
