/*
 * Parses CSV text into rows of cells and maps each data row onto a new object by reflection. The
 * first row is treated as column names, which must match public field names.
 */
using UnityEngine;
using System.Collections.Generic;
using Ideafixxxer.CsvParser;


public class MyDataTable {

	private string[][] csvTable;

	public MyDataTable( string inDataText ) {
		CsvParser parser = new CsvParser();
		csvTable = parser.Parse( inDataText );
	}

	/// <summary>
	/// Row 0 is skipped as the header. For a header "ID,Name" and a row "5,Slime", ID gets 5 and
	/// Name gets "Slime". Columns with no same-named field are ignored, and fields with no column
	/// keep their initializer value.
	/// </summary>
	public T[] CreateDataObjectByTable<T>() where T : new () {

		List<T> objTable = new List<T>();
		for (int index = 1; index < csvTable.Length; index++) 
		{
			T dataInstance = new T();
			System.Type structType = typeof( T );
			for( int cindex = 0; cindex < csvTable[index].Length; cindex++){
				System.Reflection.FieldInfo field = structType.GetField( csvTable[0][cindex] );
				if (null != field) 
				{
					if( field.FieldType == typeof( int ) )
					{
						int outdata = 0;
						// An empty cell becomes 0. A non-numeric cell throws; numbers read the same
						// under every culture.
						if( !string.IsNullOrEmpty( csvTable[index][cindex] ) )
						{
							outdata = System.Convert.ToInt32( csvTable[index][cindex], System.Globalization.CultureInfo.InvariantCulture );
						}
						field.SetValue(dataInstance, outdata );
					}else if( field.FieldType == typeof( float ) )
					{
						// An empty float cell becomes 0f; parsing uses the invariant culture, so
						// "1.5" always reads as one and a half.
						float outdata = 0f;
						if( !string.IsNullOrEmpty( csvTable[index][cindex] ) )                                                      
						{
							outdata = System.Convert.ToSingle( csvTable[index][cindex], System.Globalization.CultureInfo.InvariantCulture );
						}
						field.SetValue(dataInstance, outdata );
					}else
					{
						// Any field that is neither int nor float receives the raw cell string.
						field.SetValue(dataInstance, csvTable[index][cindex] );
					}
					
				}
			}               	
			objTable.Add(dataInstance);
		}
		return objTable.ToArray(); 
	}
       
}
