using System.IO;
using NetFwTypeLib;

namespace dk.Sentinel.Firewall
{
    public static class Firewall
    {
        /// <summary>
        /// Sets the firewall rule for the program exePath in one direction, through the firewall's policy
        /// object. The rule is named after the program and the direction, so an earlier rule of that name is
        /// replaced and repeated calls keep one rule.
        /// </summary>
        public static void FWRule(string exePath, NET_FW_RULE_DIRECTION_ direction, NET_FW_ACTION_ action, bool enable)
        {
            INetFwRule rule = new NetFwRule();
            rule.Name = "Sentinel " + Path.GetFileNameWithoutExtension(exePath) + (direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN ? " In" : " Out");
            rule.ApplicationName = exePath;
            rule.Direction = direction;
            rule.Action = action;
            rule.Enabled = enable;

            INetFwPolicy2 policy = new NetFwPolicy2();
            try { policy.Rules.Remove(rule.Name); }
            catch { }
            policy.Rules.Add(rule);
        }
    }
}
