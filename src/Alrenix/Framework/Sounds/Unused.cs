// The namespace the menus import; no type of it is used.
namespace Alrenix.Framework.Sounds { }
