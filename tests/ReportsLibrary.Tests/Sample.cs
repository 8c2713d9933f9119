using System.IO;

namespace ReportsLibrary.Tests {
    static class Sample {
        /// <summary>
        /// Writes the stand-in's sample installation into a new folder and returns its config.json.
        /// </summary>
        public static string Write() {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ThermometrySystem.Program.Write(folder);
            return Path.Combine(folder, "config.json");
        }
    }
}
