// Stand-in for NetFwTypeLib, the COM type library of the Windows Firewall (FirewallAPI.dll, policy object
// HNetCfg.FwPolicy2). Only what dk.Sentinel.Firewall.Firewall uses: the two enums with Windows' values, the
// rule/rules/policy interfaces and a policy that keeps its rules in memory (shared by all instances in the
// process); nothing reaches a real firewall.
using System.Collections;
using System.Collections.Generic;

namespace NetFwTypeLib
{
	public enum NET_FW_RULE_DIRECTION_ { NET_FW_RULE_DIR_IN = 1, NET_FW_RULE_DIR_OUT = 2 }

	public enum NET_FW_ACTION_ { NET_FW_ACTION_BLOCK = 0, NET_FW_ACTION_ALLOW = 1 }

	public interface INetFwRule
	{
		string Name { get; set; }
		string ApplicationName { get; set; }
		NET_FW_RULE_DIRECTION_ Direction { get; set; }
		NET_FW_ACTION_ Action { get; set; }
		bool Enabled { get; set; }
	}

	public interface INetFwRules : IEnumerable
	{
		void Add(INetFwRule rule);
		void Remove(string name);
		INetFwRule Item(string name);
	}

	public interface INetFwPolicy2
	{
		INetFwRules Rules { get; }
	}

	// In the interop assembly NetFwRule and NetFwPolicy2 are the coclasses' interfaces, made with new as here.
	public class NetFwRule : INetFwRule
	{
		public string Name { get; set; }
		public string ApplicationName { get; set; }
		public NET_FW_RULE_DIRECTION_ Direction { get; set; }
		public NET_FW_ACTION_ Action { get; set; }
		public bool Enabled { get; set; }
	}

	public class NetFwPolicy2 : INetFwPolicy2, INetFwRules
	{
		static readonly List<INetFwRule> rules = new List<INetFwRule>();

		public INetFwRules Rules { get { return this; } }

		public void Add(INetFwRule rule) { lock(rules) rules.Add(rule); }
		public void Remove(string name) { lock(rules) rules.Remove(rules.Find(r => r.Name == name)); }
		public INetFwRule Item(string name)
		{
			lock(rules) return rules.Find(r => r.Name == name) ?? throw new KeyNotFoundException(name);
		}
		public IEnumerator GetEnumerator() { lock(rules) return rules.ToArray().GetEnumerator(); }
	}
}
