// Stand-in for the Unity engine (UnityEngine.dll): the members the game's scripts call, run without rendering.
namespace UnityEngine { }
