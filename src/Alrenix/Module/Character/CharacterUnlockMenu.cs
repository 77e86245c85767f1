/*
 * Declares a menu screen type with no members of its own; all its behavior comes from
 * MenuScreenBase.
 */
using UnityEngine;
using Alrenix.Framework.Inventory;
using Alrenix.Framework.Utility;
using UnityEngine.UI;
using Alrenix.StackJump.Gameplay;
using Alrenix.Framework.Ad;
using Alrenix.Framework.Menu;

namespace Alrenix.Module.Character
{
    public class CharacterUnlockMenu : MenuScreenBase
    {
    }
}
