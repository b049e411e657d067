/*
 * Loads the CSV text for each static data table, either from a downloaded asset bundle or from
 * Resources, and hands it to that table's InitStaticData. The IsDownload save flag picks the
 * source. It is read when the bundle is fetched, when each text is loaded and when the bundle is
 * unloaded, so the bundle is used only on the path that set it.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class MyStaticDataManager : MonoBehaviour
{   
	private AssetBundle m_bundle;

	/// <summary>
	/// Reads from a different Resources path ("txt/Localization") than InitAllStaticData does.
	/// </summary>
	public void InitLocalization()
	{
		TextAsset textAsset = Resources.Load("txt/Localization") as TextAsset;
		MyLocalization.InitStaticData( textAsset.text );
	}

	/// <summary>
	/// The callback runs at once with the loaded text, so the tables load strictly one after
	/// another.
	/// </summary>
	private void OnLoadAssetsText(string InName, Action<string> InCallback) {
			InCallback( OnLoadResources(InName) );
	}

	private string OnLoadResources( string InName) {
		TextAsset textAsset;
		if(PlayerSaveData.s_PlayerData.IsDownload)
		{
			textAsset = m_bundle.LoadAsset(InName) as TextAsset;
		}
		else
		{
			textAsset = Resources.Load( "AssetBundle/txt/" + InName ) as TextAsset;
		}
		// A missing asset yields an empty string, which each caller treats as a signal to skip
		// that table.
		if( textAsset != null ){
			return textAsset.text;
		}else{
			return string.Empty;
		}
	}

	public void InitAllStaticData()
	{

		if(PlayerSaveData.s_PlayerData.IsDownload)
		{
			WWW www = DownloadManager.Instance.GetWWW( "txt.assetBundle" );
        	m_bundle = www.assetBundle;
		}


		//clear all datas
		MyLocalization.s_LocalizationMap.Clear();

		//load from csv file
		// Item Localization StageTable QuestTable SkillTable AbilityTable
		OnLoadAssetsText("Localization", ( str )=>{
			// Only the localization map is cleared above, so it alone reloads here. Every other
			// table keeps its first load, because its InitStaticData returns once its map has
			// entries.
			if( !string.IsNullOrEmpty( str ) )
			{
				MyLocalization.InitStaticData( str );
			}
		});

		// The item table loads before the stage table, which looks up item IDs when its reward
		// list is first read.
		OnLoadAssetsText("Itemsheet", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				GameItemStaticDate.InitStaticData( str );
			}
		});

		OnLoadAssetsText("questtable", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				TaskStaticDate.InitStaticData( str );
			}
		});

		OnLoadAssetsText("skilltable", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				SkillStaticData.InitStaticData( str );
			}
		});

		OnLoadAssetsText("abilitytable", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				AbilityStaticData.InitStaticData( str );
			}
		});

		OnLoadAssetsText("stagetable", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				StageStaticData.InitStaticData( str );
			}
		});

		OnLoadAssetsText("drama", ( str )=>{
			if( !string.IsNullOrEmpty( str ) )
			{
				DramaStaticData.InitStaticData( str );
			}
		});

		UnityEngine.Debug.Log("初始化所有靜態資料");

		if(PlayerSaveData.s_PlayerData.IsDownload)
		{
			// Unload(true) also frees the assets loaded from the bundle; by now every text has
			// been parsed into table objects.
			m_bundle.Unload( true );
		}

	}
}
