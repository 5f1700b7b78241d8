// Stand-in for Cygnetic.MIPPluginCommons.Licence, the licence library: only what DorveLio calls.
// It holds no licence key, validation or check.
using System;
using System.Text;
using VideoOS.Platform;

namespace Cygnetic.MIPPluginCommons.Licence
{
    public abstract class FingerprintUtil
    {
        public abstract string GenerateFingerprint(object[] parts);

        /// <summary>The software licence code of the system logged in to.</summary>
        protected string MilestoneSLC()
        {
            return EnvironmentManager.SiteValue("slc");
        }

        protected string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
