// Game enums (tactical position system): the conditions, weights and search options a query's spots are evaluated with.
using System;

namespace GarnoVik.Ai.TPS
{
    // The low bit asks for a spot free for the unit; the Side bits (0x2..0x100) say on which sides of the target spots may be.
    [Flags]
    public enum ConditionFilter : short
    {
        none = 0,
        empty_for_puppet = 0x1
    }

    public enum WeightFilter
    {
        none,
        min_distance_from_puppet,
        max_distance_from_puppet
    }

    public enum SpotEvaluatorOpions
    {
        FindClossest,
        FindClossestEqualPackageId
    }
}
