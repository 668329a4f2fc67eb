// Namespaces that the menus name in using lines; nothing of this game is declared in them.
namespace Critters.Gameplay { }
namespace Misc { }
namespace Services.EasyIAP { }
