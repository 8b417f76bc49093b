// Namespaces of GarnoVik helpers that some files import although they use nothing from them.
namespace GarnoVik.Utils
{
}

namespace GarnoVik.Common.Extensions
{
}

namespace GarnoVik.Common.Logic
{
}

namespace GarnoVik.Bit.TexturePacker.Extensions
{
}
