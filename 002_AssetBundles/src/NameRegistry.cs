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
}
