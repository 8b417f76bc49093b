/*
 * Reads every big map sector file into cellID when constructed, blocking on each WWW request. Keys
 * are the path plus the formatted index. Missing or failed sectors get a placeholder JSON that
 * carries the sector index as its id.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigMapReadAll
{
	public IDictionary<string, string> cellID = new Dictionary<string, string>();

	public BigMapReadAll ()
	{
		string nullCell = "{" +
							"\"i\":\"<id>\"," +
							"\"t\":\"230001\"," +
							"\"n\":[]" +
							"}";
		for (int i = 0; i < Constants.BIG_MAP_SECTOR_TILES_PER_COL * Constants.BIG_MAP_SECTOR_TILES_PER_ROW; i++)
		{

			string fullname = Constants.BIG_MAP_CELL_ID_DATA_FOLDER + Constants.BIG_MAP_CELL_ID_PATH + i.ToString (Constants.BIG_MAP_FORMAT) + ".json";

			string path = InputOutputString.getConcatPath (fullname.Substring(1));
			WWW www = new WWW(path);
			
			while (!www.isDone) 
			{
			}
			
			string text = www.text;
			// A body that contains "could" or is empty counts as missing.
			if(text.Contains("could") || string.IsNullOrEmpty(text))
			{
				text = nullCell.Replace("<id>", i.ToString());
				Debug.Log (text);
			}

			string key = Constants.BIG_MAP_CELL_ID_PATH + i.ToString (Constants.BIG_MAP_FORMAT);
			cellID.Add (key, text);
		}
	
	}

}
