// Game namespaces (tactical position system) that the battle modes import with `using`; the TPS types live in GarnoVik.Ai.TPS.
namespace TPSystem.TPTower
{
}
