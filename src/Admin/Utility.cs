using System;
using System.IO;

namespace DorveLio.Admin
{
    public static class Utility
    {
        /// <summary>
        /// Returns this installation's identifier: the text of the file "identifier" beside the
        /// assembly. When the file is absent, a new GUID is written there first.
        /// </summary>
        public static string ReadIdentifier()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Utility).Assembly.Location), "identifier");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Guid.NewGuid().ToString());
            }
            return File.ReadAllText(path).Trim();
        }
    }
}
