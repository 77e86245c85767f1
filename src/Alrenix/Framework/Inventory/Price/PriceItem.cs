/*
 * A named list of prices looked up by price name; the first matching entry wins, and a missing
 * name logs a warning and returns 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alrenix.Framework.Inventory.Price
{
	/// <summary>
	/// A named set of prices, e.g. "Revive" with "RevivePrice".
	/// </summary>
	[Serializable]
	public class PriceItem
	{
		[Serializable]
		public class Price
		{
			public string Name;
			public int Value;
		}

		public string Name;
		public List<Price> Prices;

		public int GetPrice( string priceName )
		{
			for( int i = 0; i < Prices.Count; i++ )
			{
				if( Prices[i].Name == priceName )
					return Prices[i].Value;
			}
			Debug.LogWarning( "No price " + priceName + " in " + Name );
			return 0;
		}
	}
}
