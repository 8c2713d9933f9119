/*
 * Calls Init of ReportsLibrary.Program with the first argument, or null if there is none, and a
 * flag that is true only when the second argument is exactly "true".
 */
using ReportsLibrary;
using System.Linq;

namespace ReportBuilder
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
                ReportsLibrary.Program.Init(args.FirstOrDefault(), false);
            else
                ReportsLibrary.Program.Init(args[0], args[1] == "true");
        }
    }
}
