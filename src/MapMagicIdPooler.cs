/*
 * Hands out sequential IDs prefixed with this object's name and keeps a string-to-int map of rock
 * data. The map is loaded in Awake from an ES2 key built from the same name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapMagicIdPooler : MonoBehaviour
{
	public int CurrAvilableID;
	string Pre = "TymczasowaNazwa";
	Dictionary<string, int> RockData = new Dictionary<string, int>();

	void Awake(){

		Pre = this.name;
   		if(ES2.Exists("EnviroData?tag=RockDestroyer "+Pre)){
   		RockData = ES2.LoadDictionary<string, int>("EnviroData?tag=RockDestroyer "+Pre);
   		}
   

	}
    
   	void Start(){
   		DataManager.OnSaveData += this.Save;
   	}

	public string GetID(){
		// Increments first, so the first ID is the name followed by 1.
		CurrAvilableID++;
		return Pre + " " + CurrAvilableID.ToString();
	}

	public void AddRockData(string key, int value){
		if(RockData.ContainsKey(key)){
			RockData[key] = value;
		}
		else {
			RockData.Add(key, value);
		}
	}

	public int GetRockData(string key){
		// Throws for a missing key; check HasRockData first.
		return RockData[key];
	}

	public bool HasRockData(string key){
	
		if(RockData.ContainsKey(key)){
			return true;
		}
		else {
			return false;
		}

	}

	private void Save(){
		
	}

}
