/*
 * Reads big map data from comma-separated text resources. These are the plain tile file, a
 * template whose cells hold semicolon-separated entries with a sector TID and an area TID, and
 * per-sector tile files named after each TID. Each distinct sector file is parsed once and its
 * Grid is shared. A template string can also be stored under a version string in local SaveSys
 * storage and read back. isEqualVersion lets a caller compare a version against the stored one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigMapTmplLoader
{
	public BigMapTmplLoader()
	{

	}

	public Grid loadBigMapFile()
	{
		TextAsset ta = Resources.Load<TextAsset>("items/big_map/sectors/big_map_tiles");

		string str = ta.text;
		string[] strBigMap = str.Split('\n');


		int cols = strBigMap[0].Split(',').Length;

		// Get and set actual grid size
		string[] colArr = strBigMap[strBigMap.Length - 1].Split (',');
		bool hasLastRow = colArr.Length >= 3;

		// Writes the file size into global Constants. A last line with fewer than three fields is
		// not counted, so "1,2,3\n4,5,6\n" splits into three lines and yields 2 rows. Rows are
		// stored top-down, unlike loadFile_Tiled.
		Constants.BIG_MAP_FILE_TILES_PER_ROW = strBigMap.Length + (!hasLastRow ? -1 : 0);
		Constants.BIG_MAP_FILE_TILES_PER_COL = cols;


		Grid paintedTiles = new Grid(Constants.BIG_MAP_FILE_TILES_PER_ROW, Constants.BIG_MAP_FILE_TILES_PER_COL);

		for (int r = 0; r < Constants.BIG_MAP_FILE_TILES_PER_ROW; r++)
		{	
			string[] strCells = strBigMap [r].Split(',');
			for (int c = 0; c < Constants.BIG_MAP_FILE_TILES_PER_COL; c++)
			{
				int value = -1;
				value = int.Parse(strCells[c]);
				paintedTiles.setValue (c, r, value);
			}
		}

		return paintedTiles;
	}


	public Grid[] loadBigMapTmpls(string bmStr)
	{
		string[] strBigMap = bmStr.Split('\n');

		int rows = strBigMap.Length;
		// TrimEnd strips '\r' so Windows line endings don't stay in the last field.
		int cols = strBigMap[0].TrimEnd('\r', '\n').Split(',').Length;

		// The first three lines and the first column are skipped, hence rows-3 and cols-1.
		int[,] bmTmplSectorIDs 	= new int[rows-3, cols-1];
		int[,] bmTmplAreas 		= new int[rows-3, cols-1];
		// Reads from the bottom up, so the last line becomes row 0; with 10 lines, r=9 maps to 0
		// and r=3 maps to 6.
		for (int r = rows - 1; r > 2; r--)
		{
			string[] strCells = strBigMap [r].TrimEnd('\r', '\n').Split(',');
			for (int c = 1; c < cols; c++)
			{
				// Field 0 is the sector TID and field 2 the area TID; TID_NONE is passed as the
				// fallback to parseEnum.
				string[] cellValue = strCells [c].Split(';');
				string tid 		= cellValue[0];
				int tidValue 		= (int)ParseUtils.parseEnum<TID>(tid, TID.TID_NONE);
				bmTmplSectorIDs [rows-1 - r, c-1] = tidValue;

				string areaID 		= cellValue[2];
				int areaIDValue 	= (int)ParseUtils.parseEnum<TID>(areaID, TID.TID_NONE);
				bmTmplAreas [rows-1 - r, c-1] = areaIDValue;
			}
		}

		Grid[] bmTmpl = new Grid[2];
		bmTmpl[0] = new Grid(bmTmplSectorIDs);
		bmTmpl[1] = new Grid(bmTmplAreas);

		return bmTmpl;
	}

	public Grid[] loadBigMapTmpls()
	{
		TextAsset ta 	= Resources.Load<TextAsset>("items/big_map/sectors/big_map_tiles_tmpl");
		string str 		= ta.text;

		return loadBigMapTmpls(str);
	}

	public Grid[] loadSectorTmpls(Grid bmSectorTIDs)
	{
		int sctRows = bmSectorTIDs.nRows;
		int sctCols = bmSectorTIDs.nCols;


		// Repeated TIDs share one Grid instance, so a change to it shows in every slot that uses
		// it.
		IDictionary<int, Grid> tidInstances = new Dictionary<int, Grid>(10);
		Grid[] sectorTmpls = new Grid[sctRows*sctCols];
		for (int r = 0; r < sctRows; r++)
		{
			for (int c = 0; c < sctCols; c++)
			{
				int tid 				= bmSectorTIDs.getValue (c, r);

				Grid sectorTIDs			= null;
				if (!tidInstances.TryGetValue(tid, out sectorTIDs))
				{
					// The resource name is the lower-cased enum name.
					string strTID		= ((TID)tid).ToString().ToLower();
					string pathFile 	= "items/big_map/sectors/" + strTID; 
					sectorTIDs 			= loadFile_Tiled(pathFile);

					tidInstances.Add(tid, sectorTIDs);
				}

				// Row-major, so index is sector row times sctCols plus column.
				int index 				= (r)*sctCols + c;
				sectorTmpls[index] 		= sectorTIDs;
			}
		}

		return sectorTmpls;
	}

	public bool isEqualVersion(string versionOther)
	{
		string versionThis = SaveSys.getString ("tplv", string.Empty, SaveSys.Mode.Local);

		return versionThis.Equals(versionOther);
	}
	/// <summary>
	/// Both writes always run because &amp;= does not short-circuit, and a false from either makes
	/// the result false.
	/// </summary>
	public bool saveBigMapTmplToPPref(string version, string bigmapStr)
	{
		bool res = true;

		res &= SaveSys.setString ("tplv", version, SaveSys.Mode.Local);
		res &= SaveSys.setString ("bmt", bigmapStr, SaveSys.Mode.Local);

		return res;
	}

	public string getBigMapTmplFromPPref()
	{
		return SaveSys.getString ("bmt", string.Empty, SaveSys.Mode.Local);
	}

	public Grid loadFile_Tiled(string path)
	{
		TextAsset ta 		= Resources.Load<TextAsset>(path);
		string str 			= ta.text;

		string[] strBigMap 	= str.Split('\n');

		int cols 			= strBigMap[0].Split(',').Length;

		// Get and set actual grid size
		string[] colArr 	= strBigMap[strBigMap.Length - 1].Split (',');
		bool hasLastRow 	= colArr.Length >= 3;

		// Uses the same row count rule as loadBigMapFile, but writes each line at nRows-row-1, so
		// the file's last line becomes row 0.
		int nRows			= strBigMap.Length + (!hasLastRow ? -1 : 0);
		Grid sectorGrid 	= new Grid(nRows, cols);

		// From bottom to top
		for (int row = 0; row < nRows; row++)
		{	
			string[] strCells = strBigMap [row].Split(',');
			for (int c = 0; c < cols; c++)
			{
				int value 		= int.Parse(strCells[c]);
				sectorGrid.setValue (c, nRows - row - 1, value);
			}
		}

		return sectorGrid;
	}
}
