// Stand-in for VideoOS.Platform, the video management host's SDK: only what DorveLio calls.
// The site that the program is logged in to is the file "site" in the folder that STUB_NETWORK
// names, in lines of key=value.
using System;
using System.IO;
using System.Linq;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        /// <summary>The management server that the program is logged in to.</summary>
        public Site MasterSite => new Site { ServerId = new ServerId { Id = Guid.Parse(SiteValue("serverid")) } };

        internal static string SiteValue(string key)
        {
            return File.ReadLines(Path.Combine(Environment.GetEnvironmentVariable("STUB_NETWORK"), "site"))
                .Select(line => line.Split(new[] { '=' }, 2))
                .First(pair => pair[0].Trim() == key)[1].Trim();
        }
    }

    public class Site
    {
        public ServerId ServerId { get; set; }
    }

    public class ServerId
    {
        public Guid Id { get; set; }
    }
}
