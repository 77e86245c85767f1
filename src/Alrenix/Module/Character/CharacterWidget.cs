/*
 * Shows how much more currency the player needs to buy a character, recomputed each time the
 * widget is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Ad;
using Alrenix.Framework.Inventory;
using Alrenix.Framework.Inventory.Inventory;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Menu.MenuButtons;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Utility.DebugData;
using Alrenix.StackJump.Customisation;

namespace Alrenix.Module.Character
{
    public class CharacterWidget : MonoBehaviour
    {
        public Text CurrencyValue;

        private void OnEnable()
        {
            int amount = Singleton<StatManager>.Instance.GetStatFromName("TotalCurrency").value.GetValue<int>();
            int price = CharacterManager.Instance.CharacterBuyCost;
            // Clamped at zero, so a balance of 150 against a price of 100 shows 0, not −50.
            CurrencyValue.text = Mathf.Max(price - amount, 0).ToString();
        }
    }
}
