/*
 * One table serves both flag colors and flag icons. A row with a nonzero ColorID is a color and a
 * row with a nonzero IconID is an icon; 0 means the row is not of that kind. Every static lookup
 * scans all rows in order and takes the first match.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ClanFlagModel : BaseModel<ClanFlagModel> 
{
	public string Name;
	public int RedColor;
	public int GreenColor;
	public int BlueColor;
	public string ExportName;
	public string ExportBaseName;
	public int ColorID;
	public int IconID;

	public ClanFlagModel() {}

	public static List<ClanFlagModel> getAllColors() {
		List<ClanFlagModel> list = new List<ClanFlagModel> ();
		List<ClanFlagModel> allFlags = BaseModel<ClanFlagModel>.getAllExcelRows ();
		for (int i = 0; i < allFlags.Count; i++) {
			if(allFlags[i].ColorID != 0)
				list.Add(allFlags[i]);
		}
		return list;
	}

	public static List<ClanFlagModel> getAllIcons() {
		List<ClanFlagModel> list = new List<ClanFlagModel> ();
		List<ClanFlagModel> allFlags = BaseModel<ClanFlagModel>.getAllExcelRows ();
		for (int i = 0; i < allFlags.Count; i++) {
			if(allFlags[i].IconID != 0)
				list.Add(allFlags[i]);
		}
		return list;
	}

	public static Color getColor(int colorId) {
		List<ClanFlagModel> allFlags = BaseModel<ClanFlagModel>.getAllExcelRows ();
		for (int i = 0; i < allFlags.Count; i++) {
			if(allFlags[i].ColorID == colorId)
				return new Color(allFlags[i].RedColor/255.0f, allFlags[i].GreenColor/255.0f, allFlags[i].BlueColor/255.0f);
		}
		// An unknown colorId falls back to white rather than failing.
		return Color.white;
	}

	public static Sprite getIconUI(int IconId) {
		List<ClanFlagModel> allFlags = BaseModel<ClanFlagModel>.getAllExcelRows ();
		for (int i = 0; i < allFlags.Count; i++) {
			if(allFlags[i].IconID == IconId) {
				return SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(allFlags[i].ExportName);
			}
		}
		// Returns null when no row has this IconID, so callers must check before use.
		return null;
	}

	public static ClanFlagModel getByIcon(int IconId) {
		List<ClanFlagModel> allFlags = BaseModel<ClanFlagModel>.getAllExcelRows ();
		for (int i = 0; i < allFlags.Count; i++) {
			if(allFlags[i].IconID == IconId) {
				return allFlags[i];
			}
		}
		return null;
	}
}
