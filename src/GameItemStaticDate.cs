/*
 * Holds item table rows in a static map keyed by ID, filled once from CSV text; StageStaticData
 * checks this map when it builds stage reward lists.
 */
using System.Collections.Generic;
using Ideafixxxer.CsvParser;

// you can edit this class.
public class GameItemStaticDate 
{	
	public int ID;
	public string ItemName;
	public string ItemPicture;
	public string ItemDescription;
	public int CharacterType;
	public int ItemType;
	public int EquipmentPart;
	public int ItemStack;
	public float ChangeValue;
	public int DropChance;
	public string VersionID;
	public int Trash;
	public int Auto;
	public int ItemProperty;

	// add to pool
	public static Dictionary<int, GameItemStaticDate> s_GameItemMap = new Dictionary<int, GameItemStaticDate>(); 

	public static void InitStaticData( string inDataText )
	{
        // Returns at once if the map already has entries; a duplicate ID makes Dictionary.Add
        // throw.
        if (s_GameItemMap.Count > 0) {
			return;
		}

		MyDataTable dataTable = new MyDataTable( inDataText );
		GameItemStaticDate[] dataObjTable = dataTable.CreateDataObjectByTable<GameItemStaticDate>();
		foreach (GameItemStaticDate data in dataObjTable) {
            s_GameItemMap.Add(data.ID, data);
		}   
	}

    /// <summary>
    /// Only a value of exactly 1 counts as true; 0 or any other number reads false, for both this
    /// flag and IsTrash.
    /// </summary>
    public bool IsUseWhenGet {
        get { return Auto == 1; }
    }
    public bool IsTrash
    {
        get { return Trash == 1; }
    }
}
