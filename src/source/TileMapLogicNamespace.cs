// Game namespace (tile map logic) that ComplementFactory imports with `using`; its types live in Framework.Logic.TileMapLogic.
namespace TileMapLogic
{
}
