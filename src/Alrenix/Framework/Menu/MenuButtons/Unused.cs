// A namespace Module files import; no type of it is used.
namespace Alrenix.Framework.Menu.MenuButtons { }
