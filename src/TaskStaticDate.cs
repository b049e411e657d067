/*
 * Holds quest table rows in a static map keyed by ID, filled once from CSV text through
 * MyDataTable.
 */
using UnityEngine;
using System.Collections.Generic;
using Ideafixxxer.CsvParser;

// you can edit this class.
public class TaskStaticDate 
{	
	public int ID;
	public string Description;
	public string Require;
	public int Questtype;
	public string Award;
	public int Visiblewall;
	public int Event;

	// add to pool
	public static Dictionary<int, TaskStaticDate> s_TaskMap = new Dictionary<int, TaskStaticDate>(); 

	public static void InitStaticData( string inDataText )
	{
        if (s_TaskMap.Count > 0) {
			return;
		}
		MyDataTable dataTable = new MyDataTable(inDataText);
		TaskStaticDate[] dataObjTable = dataTable.CreateDataObjectByTable<TaskStaticDate>();
		foreach (TaskStaticDate data in dataObjTable) 
        {
            // A repeated ID is logged and skipped, so the first row with that ID wins.
            if( s_TaskMap.ContainsKey( data.ID ) )
            {
                Debug.Log( "ID重複:" + data.ID );
                continue;
            }
            s_TaskMap.Add(data.ID, data);
		}   
	}
}
