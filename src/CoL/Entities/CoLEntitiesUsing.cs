// The game's files use Barrack, DefenseArmy, HouseBuilding and UnitHolderInfo without importing their namespace.
global using CoL.Entities;
