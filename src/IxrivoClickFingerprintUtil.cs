/*
 * Builds the licence fingerprint from MilestoneSLC, Utility.ReadIdentifier and the master site
 * server ID, ignoring parts, and passes it through Base64 together with the licence request type.
 */
using Cygnetic.MIPPluginCommons.Licence;
using DorveLio.Admin;
using VideoOS.Platform;

namespace DorveLio
{
    class IxrivoClickFingerprintUtil : FingerprintUtil
    {
        public override string GenerateFingerprint(object[] parts)
        {
            string product = MilestoneSLC() + "_" + Utility.ReadIdentifier() + "_" + EnvironmentManager.Instance.MasterSite.ServerId.Id.ToString();
            return Base64(Base64(DorveLioDefinition.LicenceRequestType) + ":" + Base64(product));
        }
    }

}
