// Game class (tactical position system): builds the per-entity query names from the "<entity_name>" templates.
namespace GarnoVik.Ai.TPS
{
    public static class QueryNames
    {
        public const string ENTITY_NAME = "<entity_name>";
        public const string RANGE_SPOTS_OF_TARGET = "Query_<entity_name>_Range_Spots_Of_Target";
        public const string RANGE_SIDE_SPOTS_OF_TARGET = "Query_<entity_name>_Range_Side_Spots_Of_Target";

        public static string constructQueryOfEntity(string entityName, string queryTemplate)
        {
            return queryTemplate.Replace(ENTITY_NAME, entityName);
        }
    }
}
