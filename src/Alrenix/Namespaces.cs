// Namespaces the code names only in using directives; nothing in them is used.
// Alrenix.StackJump.CharacterManager is left out: as a namespace it would hide the type CharacterManager
// inside Alrenix.StackJump.*.
namespace Alrenix.Adverts { }
namespace Alrenix.Framework.Ad { }
namespace Alrenix.Framework.Input { }
namespace Alrenix.Framework.Menu.MenuButtons { }
namespace Alrenix.Framework.Sounds { }
namespace Alrenix.Framework.Inventory.Inventory { }
namespace Alrenix.Framework.SaveGame { }
namespace Alrenix.Framework.Utility.DebugData { }
namespace Alrenix.StackJump.Achievements { }
namespace Alrenix.StackJump.Customisation { }
namespace Alrenix.StackJump.Effects { }
namespace Alrenix.StackJump.Hands { }
namespace ArabicSupport { }
namespace UI { }
