// The start: stands in for the Unity player. It builds what the scene would hold, then runs the player loop
// until Application.Quit() or the end of standard input.
using System;

namespace TalteTix.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
            }
            return 0;
        }
    }
}
