/*
 * Stores labelled, revisioned shop offer rules with a name list, and checks names against it by a
 * linear, case-sensitive scan.
 */
using System.Collections.Generic;

public class NameRegistry
{
	public string Prefix = "";
	public string Label;
	public int Revision;
	public List<ShopOfferRules> Entries = new List<ShopOfferRules>();
	public List<string> Names = new List<string>();
	/// <summary>
	/// The lounge pieces read the label, revision and offers under these names as well.
	/// </summary>
	public string Name { get { return Label; } set { Label = value; } }
	public int EnvironmentIndex { get { return Revision; } set { Revision = value; } }
	public List<ShopOfferRules> Offers { get { return Entries; } }
	public List<ShopOfferRules> Mappings { get { return Entries; } }
	public List<ShopOfferRules> Outfits { get { return Entries; } }
	public List<ShopOfferRules> Items { get { return Entries; } }
	public List<ShopOfferRules> Characters { get { return Entries; } }
	public int CategoryIndex { get { return Revision; } set { Revision = value; } }
	/// <summary>
	/// Always the opposite of ContainsName, so an empty Names list gives true.
	/// </summary>
	public bool IsNameAbsent(string name){
		for(int i = 0; i < Names.Count; i++){
			if(Names[i].Equals(name)){
				return false;
			}
		}
		return true;
	}
	public bool ContainsName(string name){
		for(int i = 0; i < Names.Count; i++){
			if(Names[i].Equals(name)){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Name-list probes used by the lounge lookups: the Absent ones are true when the name is not
	/// in Names, the True ones when it is; the SkipFirst/FromSecond ones scan from index 1.
	/// </summary>
	private bool HasName(string name, int start){
		for(int i = start; i < Names.Count; i++){
			if(Names[i].Equals(name)){
				return true;
			}
		}
		return false;
	}
	public bool IsAbsentScan(string name){ return !HasName(name, 0); }
	public bool ProbeIsAbsentStepZero(string name){ return !HasName(name, 0); }
	public bool FromSecondIsAbsent(string name){ return !HasName(name, 1); }
	public bool SkipFirstProbeAbsentAgain(string name){ return !HasName(name, 1); }
	public bool ScanFromSecondTrue(string name){ return HasName(name, 1); }
	public bool SkipFirstAlwaysTrue(string name){ return HasName(name, 1); }
	public bool SkipFirstProbeAlwaysTrue(string name){ return HasName(name, 1); }
	public bool FromSecondAlwaysTrueProbe(string name){ return HasName(name, 1); }
}
