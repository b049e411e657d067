/*
 * Holds dialogue sequence rows in a static map keyed by ID, filled once from CSV text through
 * MyDataTable.
 */
using System.Collections.Generic;
using UnityEngine;

// you can edit this class.
public class DramaStaticData
{	
	public int ID;
	public string Character;
	public int Content;
	public float AddTime;
	public int Next;
	public int Type;
	public string Picture;
	public int Event;

	// add to pool
	public static Dictionary<int, DramaStaticData> s_DramaMap = new Dictionary<int, DramaStaticData>(); 

	public static void InitStaticData( string inDataText )
	{
        if (s_DramaMap.Count > 0) {
			return;
		}
		MyDataTable dataTable = new MyDataTable( inDataText );
		DramaStaticData[] dataObjTable = dataTable.CreateDataObjectByTable<DramaStaticData>();
		foreach (DramaStaticData data in dataObjTable) 
        {
            // Unlike the ability table, a repeated ID is logged and skipped, so the first row with
            // that ID wins.
            if( s_DramaMap.ContainsKey( data.ID ) )
            {
                Debug.Log( "ID重複:" + data.ID );
                continue;
            }
            s_DramaMap.Add(data.ID, data);
		}   
	}
}
