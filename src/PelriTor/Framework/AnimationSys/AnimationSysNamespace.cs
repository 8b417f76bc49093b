// The game's framework namespace that PoolSystem.cs imports; the animator systems it pools stand in the global namespace.
namespace PelriTor.Framework.AnimationSys
{
}
