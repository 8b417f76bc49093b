/*
 * Holds a clan's settings, totals and member roster, built empty, as a copy of another ClanInfo,
 * or from a JSON node whose short keys map to the fields. canPromote compares the number of
 * members holding a role with that role's MaxLimit.
 */
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class ClanInfo
{
	[System.Serializable]
	public class ClanMemberInfo
	{
		public string id;
		public string name;
		public int crowns;
		public int honor;
		public int level;
		public int role;
		public int donatedHousingSpace;
	}
	public string name = string.Empty;
	public string tag = string.Empty;
	public string description = string.Empty;

	public int reqCrowns;
	public int country;
	
	public int iconBannerColor;
	public int iconSymbol;
	public int iconSymbolColor;
	
	public int crowns;
	public int honor;
	
	public int numMembers;
	
	public string id = string.Empty;
	
	public List<ClanMemberInfo> members;

	public ClanInfo()
	{

	}
	public ClanInfo(ClanInfo clanInfo)
	{
		name = clanInfo.name;
		tag = clanInfo.tag;
		description = clanInfo.description;

		reqCrowns = clanInfo.reqCrowns;
		country = clanInfo.country;

		iconBannerColor = clanInfo.iconBannerColor;
		iconSymbol = clanInfo.iconSymbol;
		iconSymbolColor = clanInfo.iconSymbolColor;

		crowns = clanInfo.crowns;
		honor = clanInfo.honor;

		numMembers = clanInfo.numMembers;

		id = clanInfo.id;

		// The roster is rebuilt from new ClanMemberInfo objects, so editing the copy's members
		// leaves the source's untouched; a null source roster gives an empty list.
		members = new List<ClanMemberInfo>();
		if (clanInfo.members != null)
		{
			for (int i = 0; i < clanInfo.members.Count; i++)
			{
				ClanMemberInfo newMember = new ClanMemberInfo();

				newMember.id = clanInfo.members[i].id;
				newMember.name = clanInfo.members[i].name;
				newMember.crowns = clanInfo.members[i].crowns;
				newMember.honor = clanInfo.members[i].honor;
				newMember.level = clanInfo.members[i].level;
				newMember.role = clanInfo.members[i].role;
				newMember.donatedHousingSpace = clanInfo.members[i].donatedHousingSpace;

				members.Add(newMember);
			}	
		}
		
	}
	public ClanInfo(JSONNode node)
	{
		name = node["cn"];
		tag = node["ct"];
		description = node["cd"].Value;

		reqCrowns = node["crr"].AsInt;
		country = node["c"].AsInt;

		iconBannerColor = node["cbc"].AsInt;
		iconSymbol = node["cic"].AsInt;
		iconSymbolColor = node["cicc"].AsInt;

		crowns = node["ccr"].AsInt;
		honor = node["ch"].AsInt;

		numMembers = node["m"].AsInt;

		id = node["ci"];

		members = new List<ClanMemberInfo>();
		// Each element of the "roster" array becomes one member, in array order.
		foreach (JSONNode member in node["roster"].AsArray)
		{
			ClanMemberInfo newMember = new ClanMemberInfo();

			newMember.id = member["pid"];
			newMember.name = member["pn"];
			newMember.crowns = member["cr"].AsInt;
			newMember.honor = member["h"].AsInt;
			newMember.level = member["l"].AsInt;
			newMember.role = member["cro"].AsInt;
			newMember.donatedHousingSpace = member["dhs"].AsInt;
			

			members.Add(newMember);
		}
	}

	/// <summary>
	/// True while fewer members hold role promoteTo than its MaxLimit; with a limit of 2 and two
	/// members already in that role it returns false. members must be set, which the copy and JSON
	/// constructors ensure and the parameterless one does not.
	/// </summary>
	public bool canPromote(int promoteTo)
	{
		int max = ClanRoleModel.getRoleByID(promoteTo).MaxLimit;

		int count = 0;
		for (int i = 0; i < members.Count; i++)
		{
			if (members[i].role == promoteTo)
				count++;
		}

		return count < max;
	}
}
