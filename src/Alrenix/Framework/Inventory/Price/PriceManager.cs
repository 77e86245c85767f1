/*
 * Finds a price by item name, then by price name, through an instance located on first use; an
 * unknown item logs a warning and yields 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alrenix.Framework.Inventory.Price
{
	/// <summary>
	/// The price items looked up by name (an asset; found the way CharacterIDManager is).
	/// </summary>
	[CreateAssetMenu( fileName = "PriceManager", menuName = "Alrenix Template/Price Manager" )]
	public class PriceManager : ScriptableObject
	{
		public List<PriceItem> PriceItems;

		private static PriceManager _instance = null;
		public static PriceManager Instance {
			get {
				// Searches all loaded PriceManager objects and keeps the first one, searching
				// again on later calls while none is found.
				if( !_instance )
					_instance = Resources.FindObjectsOfTypeAll( typeof( PriceManager ) ).FirstOrDefault() as PriceManager;
				return _instance;
			}
		}

		public static int GetPrice( string itemName, string priceName )
		{
			foreach( PriceItem item in Instance.PriceItems )
			{
				if( item.Name == itemName )
					return item.GetPrice( priceName );
			}
			Debug.LogWarning( "No price item " + itemName );
			return 0;
		}
	}
}
