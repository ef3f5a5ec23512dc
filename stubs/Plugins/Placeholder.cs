// Stand-ins for the game's third-party plug-ins; see README.
namespace SimpleJSON { }
