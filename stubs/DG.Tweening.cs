// Stand-in for the DOTween plug-in: the scripts only name its namespace in `using` lines and call nothing
// of it. Compiled with the game, where an empty namespace is enough.
namespace DG.Tweening { }
