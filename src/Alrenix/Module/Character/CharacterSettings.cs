/*
 * ScriptableObject asset holding the character roster, default and special characters, categories,
 * unlock-order data and price. Its methods are lookups over those lists: by ID, by category index,
 * category names in parallel arrays, and a first free ID for new characters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Inventory.Price;

namespace Alrenix.Module.Character {
    [CreateAssetMenu(fileName = "CharacterSettings1", menuName = "Alrenix Template/Character Settings")]
    public class CharacterSettings : ScriptableObject {

        public StatsData StatsData;

        [Header("List of characters")]
        public List<CharacterItem> Characters;

        [Header("Default Character")]
        public CharacterItem[] DefaultCharacters;
        public Sprite DefaultPreviewImage;
        public GameObject DefaultTrailParticles;
        public GameObject DefaultDeathParticles;

        [Header("Special Characters")]
        public CharacterItem LikeToUnlockCharacter;
        public Sprite HiddenCharacterPreview;
        public Color HiddenCharacterColor;

        [Header("CharacterCategories")]
        public CharacterCategory[] Categories;

        public int InitialFixedUnlockOrderCount;

        public int[] InitialFixedUnlockOrderInt;


        public string[] InitialFixedUnlockOrder;
        
        [Header("Progress")]
        public bool IncludeInProgress;
        public int ProgressSortPriority;

        [Header("Price")]
        public PriceItem PriceItem;

        [Header("Debug Flags")]
 
        public bool UnlockAll;
        

        /// <summary>
        /// Linear search by ID that logs each hit; returns null when no character matches.
        /// </summary>
        public CharacterItem GetCharacterFromID(int id) {
            for (int i = 0; i < Characters.Count; i++) {
                if (Characters[i].ID == id) {
                    Debug.Log("charid " + id + " name " + Characters[i].Name);
                    return Characters[i];
                }
            }
            return null;
        }

        /// <summary>
        /// id is a direct index into Categories, as CharacterSelectPanel uses CategoryInt; an
        /// out-of-range value throws IndexOutOfRangeException.
        /// </summary>
        public CharacterCategory GetCategoryFromID(int id) {
           return Categories[id];
        }

        [Serializable]
        public struct CharacterCategory {
            public List<CharacterItem> Characters;
            public string Name;
            public Color Color;
            public Sprite Image;
            public bool HideLockedCharacters;
            public bool IncludeInUnlockingMachine;
            public string CategoryTermName;
        }

        /// <summary>
        /// Names line up with Categories by index.
        /// </summary>
        public string[] GetCategoryNames() {
            string[] names = new string[Categories.Length];
            for (int i = 0; i < Categories.Length; i++) {
                names[i] = Categories[i].Name;
            }
            return names;
        }

        public string[] GetCategoryTermNames() {
            string[] names = new string[Categories.Length];
            for (int i = 0; i < Categories.Length; i++) {
                names[i] = Categories[i].CategoryTermName;
            }
            return names;
        }

        /// <summary>
        /// Categories not included in the unlocking machine keep their slot but get the "(Do not
        /// use)/" prefix, so indices still match Categories.
        /// </summary>
        public string[] GetUnlockCategoryNames() {
            string[] names = new string[Categories.Length];
            for (int i = 0; i < Categories.Length; i++) {
                if (Categories[i].IncludeInUnlockingMachine) {
                    names[i] = Categories[i].Name;
                } else {
                    names[i] = "(Do not use)/" + Categories[i].Name;
                }
            }
            return names;
        }

        /// <summary>
        /// Setting i to -1 restarts the scan each time id is taken, so the result is the smallest
        /// positive ID no character uses: IDs {1, 2, 4} give 3.
        /// </summary>
        public int GetFreshID() {
            int id = 1;
            for (int i = 0; i < Characters.Count; i++) {
                if (Characters[i].ID == id) {
                    i = -1;
                    id++;
                }
            }
            return id;
        }

        public bool IsDefaultCharacter(CharacterItem c) {
            // Array.Find returns null when nothing matches, so this is true only when c equals one
            // of DefaultCharacters.
            return Array.Find(DefaultCharacters, x => x == c) != null;
        }

    }
}
