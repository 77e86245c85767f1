// The root namespace MenuSettings imports; no type of it is used.
namespace UI { }
