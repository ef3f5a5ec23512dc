// Namespaces that the scripts import with `using` but that hold no type.
namespace Assets.Scripts.Data.Heroes { }
namespace Skills { }
namespace GameBase { }
namespace GameLogicHelpers { }
