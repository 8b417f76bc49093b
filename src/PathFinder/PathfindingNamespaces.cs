// Game namespaces (pathfinding) that callers import with `using` while every type they use lives in the global namespace.
namespace Pathfinding
{
}

namespace GarnoVik.Common.Pathfinding.map.entity.mask
{
}

namespace GarnoVik.Common.Pathfinding.map.grid.pathfinders
{
}
