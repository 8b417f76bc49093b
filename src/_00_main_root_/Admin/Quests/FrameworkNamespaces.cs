// The game's framework namespaces that Quest.cs and ChapterPerArea.cs import; nothing they use is declared in them.
namespace PelriTor.Framework.Misc
{
}

namespace GarnoVik.Trigger
{
}
