using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

/// <summary>
/// Base model.
/// </summary>
[System.Serializable]
public abstract class BaseModel<T> where T : BaseModel<T>
{
	//CSV Const>
	private const char DELIMITATOR = ',';
	private const char DEFAULT_NEW_LINE = '\n';
	private const char DEFAULT_COMA = ',';
	/// <summary>
	/// Inside quoted fields, newlines become '|' and commas '$' so the line and column splits don't
	/// cut the field; postProcessText maps them back. A literal '|' or '$' in such data comes back
	/// as a newline or comma.
	/// </summary>
	private const char NEW_LINE = '|';
	private const char COMA = '$';
	private const char DOUBLE_QUOTES = '"';
	
	
	/// <summary>
	/// The cache sequence levels.
	/// </summary>
	protected static Dictionary<string, Dictionary<System.Object,List<T>>> cacheSeqLevels;

	/// <summary>
	/// The cache non sequence levels.
	/// </summary>
	protected static Dictionary< string, Dictionary<System.Object,Dictionary<int,T>>> cacheNonSeqLevels;

	/// <summary>
	/// Rows per TID value, as text, counted only in sequential mode. getLevelCount returns this
	/// number as the level count.
	/// </summary>
	protected static Dictionary< string, int > typeLevelCount;

	/// <summary>
	/// The associative levels.
	/// </summary>
	private static bool associativeLevels;
	
	/// <summary>
	/// The level.
	/// </summary>
	public int Level;
	/// <summary>
	/// Initializes a new instance of the <see cref="BaseModel`1"/> class.
	/// </summary>
	protected BaseModel()
	{
	}
                            
	/// <summary>
	/// See if we should show debugging messages or not..
	/// </summary>
	private static bool SHOW_DEBUGGING_MESSAGES = false;	

	/// <summary>
	/// Loads from data.
	/// </summary>
	/// <param name="filename">Filename.</param>
	public static void loadFromData(string filename, bool needProcess = false)
	{
		string textData = InputOutputString.readFile(filename);
        if (needProcess)
		{
			textData = preProcessText(textData);
		}
		// needProcess is passed on so the split fields get the placeholders turned back.
		loadFromDataWidthName(textData, needProcess);
	}
	
	/// <summary>
	/// Loads from data.
	/// </summary>
	/// <param name="textData">Text data.</param>
	public static void workWithData(string textData, bool needProcess = false)
	{
		if (needProcess)
		{
			textData = preProcessText(textData);
		}
		loadFromDataWidthName(textData, needProcess);
	}
	
	/// <summary>
	/// Rewrites each quoted span: newlines and commas inside it become placeholders, and the quotes
	/// are dropped. Example: a,"x,y",b becomes a,x$y,b. Quotes must come in pairs, since the scan
	/// for the closing quote has no end check.
	/// </summary>
	private static string preProcessText(string textData)
	{
		for(int i = 0; i < textData.Length; i++)
		{
			char c = textData[i];
			if (c.Equals(DOUBLE_QUOTES))
			{
				int j = i;
				int k = i+1;
				while (!textData[k].Equals(DOUBLE_QUOTES))
				{
					k++;
				}
				string row = textData.Substring(j, k-j+1);
				string newRow = row.Replace(DEFAULT_NEW_LINE, NEW_LINE).Replace(DEFAULT_COMA, COMA);
				newRow = newRow.Replace("\"",String.Empty);
				// Replace swaps every identical occurrence of the span, not only this one.
				textData = textData.Replace(row, newRow);
				// Moves past the rewritten span so its content isn't scanned again.
				i+=newRow.Length;
			}
		}
		
		return textData;
	}
	
	/// <summary>
	/// Undoes preProcessText's placeholders in each split field, in place.
	/// </summary>
	private static void postProcessText(string[] text)
	{
		for (int i = 0; i < text.Length;i++)
		{
			string field = text[i];
			text[i] = field.Replace(NEW_LINE, DEFAULT_NEW_LINE).Replace(COMA, DEFAULT_COMA);
		}
	}
	
	/// <summary>
	/// Skips leading section rows to reach the header row. The data must hold at least one row that
	/// isn't a section row.
	/// </summary>
	private static int getStartRowIndx(string[] text)
	{
		int indx = 0;
		string[] row = text[indx].TrimEnd(new char[] {'\r', '\n'}).Split(new char[] {DELIMITATOR});
		while (hasDefaultName(row))//Controling default Row Name
		{
			indx++;
			row = text[indx].TrimEnd(new char[] {'\r', '\n'}).Split(new char[] {DELIMITATOR});
		}
		return indx;
	}
	/// <summary>
	/// True only when the first cell is non-empty and every other cell is empty, e.g. "Foo,,,". A
	/// one-cell row also counts. A row with an empty first cell never counts.
	/// </summary>
	private static bool hasDefaultName(string[] row)
	{
		
		string firstPos = row[0].TrimEnd(new char[] {'\r', '\n'});
		bool isAllEmpty = true;
		if (!firstPos.Equals(string.Empty))
		{
			
			for (int c = 1; c < row.Length; c++)
			{
				string field = row[c].TrimEnd(new char[] {'\r', '\n'});
				if (!field.Equals(string.Empty))
				{
					isAllEmpty = false;
					break;
				}
			}
			
		}
		else
		{
			isAllEmpty = false;
		}
		return isAllEmpty;
	}
	
	private static string getDefaultName(string[] row)
	{
		return row[0];
	}
	
	/// <summary>
	/// Loads from data width name.
	/// </summary>
	/// <param name="textData">Text data.</param>
	private static void loadFromDataWidthName(string textData,bool needProcess = false)
	{
		// Lines are separated with:
		// 		Windows: 	\r\n
		// 		MacOS8:		\r  (?)
		// 		Unix:		\n
		// However Ubuntu EOL line null string if end \n.
		
		string[] data = textData.Split(DEFAULT_NEW_LINE);
		// Columns are separated with comman
		int indx = getStartRowIndx(data);
		
		// First string inside the row must be declared as "Index" this line will be skipped
		string names = data[indx];//Level a Priori;
		
		
		string[] properties = names.TrimEnd(new char[] {'\r', '\n'}).Split(DELIMITATOR);
		// A "Level" column switches the whole type to associative mode, where rows are keyed by
		// their own Level value. Without it, levels are numbered 1, 2, … in row order per name.
		// The flag and the new caches replace whatever an earlier load built.
		BaseModel<T>.associativeLevels = false;
		for(int c = 0;c < properties.Length;c++)
		{
			if (properties[c].Equals("Level"))
			{
				BaseModel<T>.associativeLevels = true;
				break;
			}
		}
		if (BaseModel<T>.associativeLevels)
		{
			cacheNonSeqLevels = new Dictionary<string, Dictionary<System.Object,Dictionary<int,T>>>(10);
			//Asociamos todas las columnas a esta posición
			cacheNonSeqLevels.Add("Name",new Dictionary<System.Object,Dictionary<int,T>>(5));	
		}
		else
		{
			cacheSeqLevels = new Dictionary<string, Dictionary<System.Object,List<T>>>(10);
			//Asociamos todas las columnas a esta posición
			cacheSeqLevels.Add("Name",new Dictionary<System.Object,List<T>>(5));
			// typeLevelCount only exists in sequential mode.
			typeLevelCount = new Dictionary<string, int>(20);
		}
		// Second string inside the row must be declared as column type.
		string[] types = data[indx + 1].TrimEnd(new char[] {'\r', '\n'}).Split(DELIMITATOR);
		// Lets get all the columns that don't match a field of the model and purge them from imports.
		string[] dataElements;
		// Columns whose header names no field of T with a matching type are skipped by
		// populateItem.
		IList <int> ignoreColumns = getIngoreColums(properties, types);
		T item = null;
		//ESTAMOS ASUMIENDO QUE LA FILA SIGUIENTE ES UNA FILA CON VALORES
		string[] defaultRow = data[0].TrimEnd(new char[] {'\r', '\n'}).Split(DELIMITATOR);
		string defaultName = string.Empty;
		// Third, and all subsequent lines are imported and used for parsing.
		bool isFirstRow = false;
		// Lets find the "Name" column if there's one
		int nameIndx = -1;
		// For Levels
		int levelAuto = 1;
		
		for (int i = 0;i < properties.Length;i++)
		{
			if (properties[i].Equals("Name"))
			{
				nameIndx = i;
				break;
			}	
		}
		
		// A section row at the top of the file prefixes row names. A name of two or more
		// characters gets '_' appended; a one-character name is used as is.
		if (hasDefaultName(defaultRow))
		{
			defaultName = getDefaultName(data[0].TrimEnd(new char[] {'\r', '\n'}).Split(DELIMITATOR));
			//No tiene que ser necesariamente un '_'
			if (defaultName.Length > 1)
			{
				defaultName += "_";
			}
		}
		// Starts past the header and type rows.
		for (int j = indx + 2; j < data.Length; j++)
		{
			dataElements = data[j].TrimEnd(new char[] {'\r', '\n'}).Split(DELIMITATOR);
			//Para trabajar mejor, cambiamos la notación de "\n" o "," en los textos.
			//No permitimos que la primera fila de campos sea todo vacio.
			if (needProcess)
			{
				postProcessText(dataElements);
			}
			//Here we assume if the assemble job is correct, and one column is defined by default then is country row.
			if (hasDefaultName(dataElements))
			{
				defaultName = getDefaultName(dataElements);
				// Inside the data a section prefix always gets '_'. j += 2 plus the loop step
				// skips this row and the header and type rows after it.
				defaultName += "_";
				//Vamos a saltar dos filas, una por defecto 1 que es la definition de posiciones, y dos es la defition de Tiposçç
				j += 2;
				continue;
			}
			else
			{
				//Miramos si la fila sigueinte no es en la tabla Countries para interpretar bien las 2 o 3 primeras filas!
				int posADefinition = data[j].IndexOf("Name");
				// "Name" directly followed by a comma marks a repeated header row. It and the
				// following type row are skipped.
				if (posADefinition != -1 && posADefinition + "Name".Length < data[j].Length && data[j][posADefinition + "Name".Length].Equals(DELIMITATOR))
				{
					j++;
					continue;
				}
				else
				{
					// The first data row is the fallback for empty cells of later rows. A row with
					// a new non-empty Name replaces it and restarts levelAuto at 1, so rows
					// sharing a name become levels 1, 2, 3…. A row with an empty Name continues
					// the current name's levels.
					if (!isFirstRow)
					{
						defaultRow = dataElements;
						isFirstRow = true;
                        levelAuto = 1; 
					}
					else
					{
						//Este if es el responsable de setear como default los valores de los levels, por si mision un level no tiene definidos Prop1, Level 2 lo modificará y adoptará el mismo valor en prop1 que level1
						if (nameIndx != -1 && nameIndx < dataElements.Length && !dataElements[nameIndx].Equals(String.Empty) && !defaultRow[nameIndx].Equals(dataElements[nameIndx]))
						{
							defaultRow = dataElements;
							levelAuto = 1;
						}
					}
				}
				
				
				
				item = System.Activator.CreateInstance<T>();
				// Rows shorter than the header are not cached, but they still get
				// OnCreationComplete and still advance levelAuto.
				if (dataElements.Length >= properties.Length) {
					populateItem(item, properties, types, dataElements,defaultRow, ignoreColumns,levelAuto);
					
					
					// T must declare a public string field Name. The cache key is the section
					// prefix plus it, e.g. "Foo_Bar".
					string name = defaultName + (string)typeof(T).GetField("Name").GetValue(item);
					if (name.Equals(String.Empty))
					{
						name = defaultName + defaultRow[nameIndx];
					}
					
					object indexing = name; // indexed by name
					if (associativeLevels)
					{
						FieldInfo field = item.GetType().GetField("Level");
						int level = (int) field.GetValue(item);
						if(!cacheNonSeqLevels["Name"].ContainsKey(indexing) )
						{
							cacheNonSeqLevels["Name"].Add(indexing, new Dictionary<int,T>(1));
						}
						// Add throws if the same name repeats a Level value.
						cacheNonSeqLevels["Name"][indexing].Add(level,item);
					}
					else
					{
						if(!cacheSeqLevels["Name"].ContainsKey(indexing) )
						{
							cacheSeqLevels["Name"].Add(indexing, new List<T>(1));
						}
						// List order is level order; getLevel reads index level - 1.
						cacheSeqLevels["Name"][indexing].Add(item);
						FieldInfo tidField = typeof(T).GetField("TID");
						if (tidField != null)
						{
							string tid = tidField.GetValue(item).ToString();
							if (typeLevelCount.ContainsKey(tid))
							{
								int l = typeLevelCount[tid] +1;
								typeLevelCount[tid] = l;
							}
							else
							{
								typeLevelCount.Add(tid, 1);
							}
						}
						
					}
				}
				// Always found, since BaseModel declares it public.
				MethodInfo info = typeof(T).GetMethod("OnCreationComplete");
				info.Invoke(item, null);
				levelAuto++;
				
			}
		}
		// OnLoadComplete is optional and must be static, since it is invoked with no target.
		MethodInfo tInfo = typeof(T).GetMethod("OnLoadComplete");
		if (tInfo != null)
		{
			tInfo.Invoke(null, null);
		}
	}
	
	/// <summary>
	/// Parse properties and types in order to get all the columns that don't match
	/// a field of the model (by name and type) and purge them from imports.
	/// </summary>
	/// <returns>The ingore colums.</returns>
	/// <param name="props">Properties.</param>
	/// <param name="types">Types.</param>
	private static IList<int> getIngoreColums(string[] props, string[] types)
	{
		// types must have at least as many cells as props.
		IList<int> ignoreCols = new List<int>();
		
		for (int i = 0; i < props.Length; i++)
		{
			if (CheckForField(props[i], types[i]))
			{
				if (BaseModel<T>.SHOW_DEBUGGING_MESSAGES)
					Debug.Log("Including column " + i + " named " + props[i] + " in import.");
				continue;
			}
			else 
			{
				ignoreCols.Add(i);
				if(SHOW_DEBUGGING_MESSAGES)
					Debug.LogError("!!>>>>Error parsing column " + i + ", named \"" + props[i] + "\" of type " + types[i] + "; column will be ignored.   !!!!!");
			}
		}
		
		return ignoreCols;
	}
	
	/// <summary>
	/// Populates the item.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="props">Properties.</param>
	/// <param name="types">Types.</param>
	/// <param name="row">Row.</param>
	/// <param name="ignoreCols">Ignore cols.</param>
	private static void populateItem(T item, string[] props, string[] types, string[] row,string[] defaultRow ,IList <int> ignoreCols,int levelAuto)
	{
		// The caller checks row's length; defaultRow must be at least as long as props too.
		for (int j = 0; j < props.Length; j++)
		{
			if (!ignoreCols.Contains(j))
				item.PopulateField(props[j], types[j], props[j], row[j], defaultRow[j], null,null);
		}
		// In sequential mode Level comes from row order.
		if (!associativeLevels)
		{
			FieldInfo field = item.GetType().GetField("Level");
			if (field != null)
			{
				field.SetValue(item,levelAuto);
			}
		}
	}
	
	/// <summary>
	/// Raises the creation complete event.
	/// </summary>
	public virtual void OnCreationComplete()
	{
		//Doesn't do anything unless subclassed.
	}
	
	/// <summary>
	/// Finds the name of the by.
	/// </summary>
	/// <returns>The by name.</returns>
	/// <param name="nameValue">Name value.</param>
	public static T FindByName(string nameValue, int level = 1)
	{

		return getItem("Name", nameValue, level );
	}

	public static T getByTID(System.Object TIDValue, int level = 1)
	{		
		return findByProperty("TID", TIDValue, level);
	}
	
	public static List<T> getAllLevelsByTID(System.Object tid)
	{
		return FindAllByProperty("TID", tid);
	}
	
	public static List<T> getAllExcelRows()
	{
		List<T> allValues = new List<T>(30);
		
		if (associativeLevels)
		{
			foreach(IDictionary<int,T> c in cacheNonSeqLevels["Name"].Values)
			{
				foreach( T xsl in c.Values)
				{
					allValues.Add(xsl);
				}
			}
		}
		else
		{
			foreach(List<T> c in cacheSeqLevels["Name"].Values)
			{
				for (int i =0; i < c.Count;i++)
				{
					allValues.Add(c[i]);
				}
			}
		}
		
		return allValues;
	}
	
	/// <summary>
	/// One row per name. In sequential mode it is the first in row order; in associative mode it is
	/// the first the dictionary yields, which need not be level 1.
	/// </summary>
	public static List<T> getAllExcelRowsFirstLevel()
	{
		List<T> allValues = new List<T>();
		
		if (associativeLevels)
		{
			foreach(IDictionary<int,T> c in cacheNonSeqLevels["Name"].Values)
			{
				foreach( T xsl in c.Values)
				{
					allValues.Add(xsl);
					break;
				}
			}
		}
		else
		{
			foreach(List<T> c in cacheSeqLevels["Name"].Values)
			{
				allValues.Add(c[0]);
			}
		}
		
		return allValues;
	}
	
	/// <summary>
	/// value must have exactly the field's type, otherwise null is returned. The first lookup on a
	/// prop builds an index over all rows from the Name cache and keeps it; later lookups reuse it.
	/// </summary>
	public static T findByProperty(string prop, System.Object value, int level = 1)
	{
		if (typeof(T).GetField(prop) == null || typeof(T).GetField(prop).FieldType != value.GetType())
		{
			return null;
		}
		
		bool todown;
		if (associativeLevels)
		{
			todown = cacheNonSeqLevels.ContainsKey(prop);
		}
		else
		{
			todown = cacheSeqLevels.ContainsKey(prop);
		}
		if (todown)
		{
			return getItem(prop,value,level);
		}

		if (associativeLevels)
		{
			// Two names sharing a prop value must not share a level number, or Add throws.
			cacheNonSeqLevels.Add(prop, new Dictionary<System.Object,Dictionary<int,T>>());
			foreach( IDictionary<int,T> d in cacheNonSeqLevels["Name"].Values)
			{
				int size = d.Count;
				foreach( int c in d.Keys)
				{
					T t = d[c];
					System.Object indexing = typeof(T).GetField(prop).GetValue(t);
					if(!cacheNonSeqLevels[prop].ContainsKey( indexing ))
					{
						cacheNonSeqLevels[prop].Add(indexing, new Dictionary<int,T>(size));
					}
					cacheNonSeqLevels[prop][indexing].Add(c, t);
				}
			}
		}
		else
		{
			// Index lists join rows in Name-cache order, so level n here is the nth row with that
			// value, possibly across names.
			cacheSeqLevels.Add(prop, new Dictionary<System.Object,List<T>>());
			foreach(IList<T> lT in cacheSeqLevels["Name"].Values)
			{
				int dim =lT.Count;
				for(int j =0;j < dim;j++)
				{
					System.Object indexing = typeof(T).GetField(prop).GetValue(lT[j]);
					if (!cacheSeqLevels[prop].ContainsKey(indexing) )
					{
						cacheSeqLevels[prop].Add(indexing, new List<T>(dim));
					}
					cacheSeqLevels[prop][indexing].Add(lT[j]);
				}
			}
		}
		return getItem(prop,value,level);
	}
	
	/// <summary>
	/// Uses an index only if findByProperty built one; otherwise it scans without building one.
	/// </summary>
	public static List<T> FindAllByProperty(string prop, System.Object value)
	{
		
		FieldInfo field = typeof(T).GetField(prop);
		if (field == null || field.FieldType != value.GetType())
		{
			return null;
		}
		
		List<T> newItems = new List<T>();
		
		if (associativeLevels)
		{
			
			if (cacheNonSeqLevels.ContainsKey(prop))
			{
				IDictionary<int,T> dT = cacheNonSeqLevels[prop].ContainsKey(value) ? cacheNonSeqLevels[prop][value] : new Dictionary<int,T>();
				foreach (T xsl in dT.Values)
				{
					newItems.Add(xsl);
				}
				return newItems;
			}
			
			foreach(IDictionary<int,T> d in cacheNonSeqLevels["Name"].Values)
			{
				foreach( T xsl in d.Values)
				{
					if (field.GetValue(xsl).Equals(value))
						newItems.Add(xsl);//Para la última comprobación
				}
			}
		}
		else
		{
			Dictionary<System.Object,List<T>> c = null;
			if (cacheSeqLevels.TryGetValue( prop ,out c ))
			{
				List<T> d = null;//Ahora d tiene de respuesta una lista con los valores.
				c.TryGetValue(value,out d);
				// This is the cached list itself, so changing it changes the index.
				return d ?? newItems;
			}
			
			foreach(IList<T> lT in cacheSeqLevels["Name"].Values)
			{
				int dim = lT.Count;
				for (int i=0;i < dim; i++)
				{
					if (field.GetValue(lT[i]).Equals(value))
						newItems.Add(lT[i]);//Para la última comprobación
				}
			}
		}

		return newItems;
	}

	/// <summary>
	/// A level past the end falls back to the first row, e.g. level 5 of a 3-level name returns
	/// level 1. level must be at least 1.
	/// </summary>
	private static T getLevel(IList<T> rows, int level)
	{
		int indx = level - 1;
		indx = indx >= rows.Count ? 0 : indx;
	
		return rows[indx];
	}

	/// <summary>
	/// No fallback here: a missing level throws KeyNotFoundException.
	/// </summary>
	private static T getAssociativeLevel(IDictionary<int,T> associativeLevels, int level)
	{
		return associativeLevels[level];
	}

	private static T getItem(string prop, System.Object value, int level)
	{
		// Now we can use prop and value
		// assuming index[prop] = value.
		T returnValue = null;
		if (associativeLevels)
		{
			if (cacheNonSeqLevels[prop].ContainsKey(value))
			{
				returnValue = getAssociativeLevel(cacheNonSeqLevels[prop][value], level);
			}
		}
		else
		{
			if (cacheSeqLevels[prop].ContainsKey(value))
			{
				returnValue = getLevel(cacheSeqLevels[prop][value], level);
			}
		}
		return returnValue;
	}

	public static IList<System.Object> getPropertyColumn(string prop)
	{
		IList<System.Object> properties = new List<System.Object>();

		if (typeof(T).GetField(prop) == null)
			return null;

		if (associativeLevels) 
		{
			foreach (IDictionary<int,T> d in cacheNonSeqLevels["Name"].Values)
			{
                foreach( T xsl in d.Values)
				{
					System.Object obj = typeof(T).GetField(prop).GetValue(xsl);
					properties.Add(obj);
				}
			}
		} 
		else 
		{
			foreach(IList<T> list in cacheSeqLevels["Name"].Values)
			{
				for(int i = 0; i < list.Count; i++)
				{
					System.Object obj = typeof(T).GetField(prop).GetValue(list[i]);
					properties.Add(obj);
				}
			}
		}

		return properties;
	}
	
	/// <summary>
	/// -1 when nothing was counted: associative mode or an unknown TID.
	/// </summary>
	public static int getLevelCount(TID TID)
	{
		int count = 0;
		if (typeLevelCount == null || !typeLevelCount.TryGetValue(TID.ToString(), out count))
		{
			count = -1;
		}
		return count;
	}
	
	/// <summary>
	/// null once Level is the last counted level.
	/// </summary>
	public T getNextLevel(TID TID)
	{
		T b = null;
		int levelNext = Level + 1;
		if (levelNext <= getLevelCount(TID))
		{
			b = getByTID(TID,levelNext);
		}
		return b;
	}
	  	
	public static bool isUniqueLevel(TID TID)
	{
		List<T> values = getAllLevelsByTID(TID);
		return values.Count == 1;
	}
 
	public T getBMNextLevel(TID TID)
	{ 	
		return getByTID(TID, this.Level+1);
	}
	
	public T getBMFirstLevel(TID TID)
	{
		return getByTID(TID,1);
	}
	
	public T getBMLastLevel(TID TID)
	{	
		int othernum = getLevelCount(TID);
		
		// A count of -1 is raised to 1, so an unknown TID asks for level 1.
		int otro = Mathf.Max(1,othernum);
		return getByTID(TID, otro);
	}
	
	private static bool CheckForField(string prop, string type)
	{
		//Confirms both that the field is present, and that its type matches the given type.
		return (typeof(T).GetField(prop) != null && typeof(T).GetField(prop).FieldType == ParseType(type, prop));
	}
	
	/// <summary>
	/// "auto" maps to int. "enum" resolves only when the field itself is an enum. Any other text
	/// goes through Type.GetType; with no match the type is null and the column is ignored.
	/// </summary>
	private static System.Type ParseType(string type, string prop)
	{
		if (type == "auto")
			return typeof(int);
		if (type == "int")
			return typeof(int);
		if (type == "string" || type == "String")
			return typeof(string);
		if (type == "float")
			return typeof(float);
		if (type == "bool")
			return typeof(bool);
		if (type == "enum" && (typeof(T).GetField(prop) != null && typeof(T).GetField(prop).FieldType.IsEnum))
			return typeof(T).GetField(prop).FieldType;
		
		return System.Type.GetType(type);
	}
	
	private static int ParseInt(string value)
	{
		int ret = -1;
		try
		{
			ret = System.Convert.ToInt32(value);
		}
		catch (System.Exception)
		{
			//Default value
			if (SHOW_DEBUGGING_MESSAGES)
				Debug.Log("Parse error attempting to import value " + value + " as int; reverting to default of -1.");
			ret = -1;
		}
		
		return ret;
	}
	
	private static float ParseFloat(string value, string defaultValue)
	{
		float ret = -1f;
		try
		{
			ret = System.Convert.ToSingle(value);
		}
		catch (System.Exception)
		{
			//Default value
			if (SHOW_DEBUGGING_MESSAGES)
				Debug.Log("Parse error attempting to import value " + value + " as float; reverting to default of -1f.");
			ret = -1f;
		}
		return ret;
	}
	
	private void PopulateField(string prop, string propType, string fieldName, string value, string defaultValue, FieldInfo[] fields, FieldInfo candidateField)
	{
		candidateField = GetType().GetField(fieldName);
		
		// Dispatches on the first letter only. An "auto" column matches no case here and is left
		// to populateItem's levelAuto.
		switch (propType[0])
		{
		case 'i':
			candidateField.SetValue(this, ParseUtils.parseInt(value, defaultValue));
			break;
		case 'S':
		case 's':
			candidateField.SetValue(this,ParseUtils.parseString(value, defaultValue));
			break;
		case 'f':
			candidateField.SetValue(this, ParseUtils.parseFloat(value, defaultValue));
			break;
		case 'b':
			candidateField.SetValue(this, ParseUtils.parseBool(value, defaultValue)); 
			break;
		case 'e':
			System.Type myEnumType = GetType().GetField(fieldName).FieldType;
			// An enum is set only if the cell or its fallback is non-empty; otherwise the field
			// keeps its default.
			if (!value.Equals(String.Empty) || !defaultValue.Equals(String.Empty))
			{
				candidateField.SetValue(this, ParseUtils.parseEnum(myEnumType,value, defaultValue));	
			}
			break;
		default:
			break;
		}
	}
	
	public static void printAllExcelRows()
	{
		IList<T> test = getAllExcelRows();
		
		for(int i = 0; i < test.Count; i++)
		{
			Debug.Log( test[i].ToString() );
		}
	}
	
	/// <summary>
	/// Serialize the specified stream.
	/// </summary>
	/// <param name="stream">Stream.</param>
	public static void serialize(Stream stream)
	{
		IFormatter formatter = new BinaryFormatter();
		// The mode flag is written first because desSerialize reads it to know which caches
		// follow. Both methods must keep the same order of writes.
		formatter.Serialize(stream,associativeLevels);
		if (associativeLevels)
		{
			formatter.Serialize(stream, cacheNonSeqLevels);
		}
		else
		{
			formatter.Serialize(stream, cacheSeqLevels);
			formatter.Serialize(stream,typeLevelCount);
		}
	}
	
	/// <summary>
	/// Deserialize from the specified stream.
	/// </summary>
	/// <param name="stream">Stream.</param>
	public static void desSerialize(Stream stream)
	{
		IFormatter formatter = new BinaryFormatter();
		// After an associative stream, cacheSeqLevels and typeLevelCount keep whatever they held
		// before.
		associativeLevels = (bool)formatter.Deserialize(stream);
		if (associativeLevels)
		{
			cacheNonSeqLevels = (Dictionary< string, Dictionary<System.Object,Dictionary<int,T>>>)formatter.Deserialize(stream);
		}
		else
		{
			cacheSeqLevels = (Dictionary<string, Dictionary<System.Object,List<T>>>)formatter.Deserialize(stream);
			typeLevelCount = (Dictionary< string,int>)formatter.Deserialize(stream);
		}
		
	}
}
