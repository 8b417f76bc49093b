// Namespaces that some game files import although they use nothing from them (their classes stand in the global namespace).
namespace Logic
{
}

namespace Multiplayer
{
}

namespace Server
{
}

namespace ConnectionManager
{
}

namespace CommandPattern
{
}

namespace GameEventGame
{
}

namespace ModelsSystem
{
}
