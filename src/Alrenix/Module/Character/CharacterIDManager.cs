using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Alrenix.Module.Character
{
	[CreateAssetMenu(fileName = "CharacterIDManager", menuName = "Alrenix Template/Character ID Manager")]
	public class CharacterIDManager : ScriptableObject {

		[Serializable]
		public struct CharacterIDPair {
			public int ID;
			public CharacterItem Character;
		}

		[Header("Auto-generated - do not edit")]
		public List<CharacterIDPair> Characters;

		private static CharacterIDManager _instance = null;
		public static CharacterIDManager Instance {
			get {
				if(!_instance)
					_instance = Resources.FindObjectsOfTypeAll(typeof(CharacterIDManager)).FirstOrDefault() as CharacterIDManager;
				return _instance;
			}
		}

		public bool CharacterExistsInList(CharacterItem character) {
			for( int i = 0; i < Characters.Count; i++ )
				if( Characters[i].Character == character )
					return true;
			return false;
		}

		public int GetFreshID(){
			int testID = 1;
			int j = 0;
			while (j < Characters.Count) {
				if (Characters [j].ID == testID) {
					testID++;
					j = 0;
				} else {
					j++;
				}
			}
			return testID;
		}

		public int CheckIDConflict( int id, CharacterItem character ) {
			int conflicts = 0;
			int newID = id;

			// First, remove any conflicts for the designated character
			for( int i = 0; i < Characters.Count; i++ ) {
				if (Characters [i].Character == character) { 
					if (Characters [i].ID != newID) {
						Characters.RemoveAt (i);
						i--;
					}
				}
			}

			for( int i = 0; i < Characters.Count; i++ ) {
				if( Characters[i].ID == id ) {
					conflicts++;
					if( Characters[i].Character == character )
						continue;
					newID = GetFreshID();
				}
			}

			return newID;
		}

		public int AddCharacter( int id, CharacterItem character ) {
			CharacterIDPair cip;
			cip.ID = id;
			cip.Character = character;
			Characters.Add( cip );
			return id;
		}
	}
}
