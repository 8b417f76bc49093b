/*
 * Adds randomly chosen environment pieces until the number of obstacles on the map reaches the
 * MAX_TREES_COUNT global. The constructor runs spawn immediately. spawn counts existing obstacles
 * and clamps the request to the free room. It draws models by RespawnWeight, then for each model
 * scans the buildable region on a 4-cell grid for free footprints. Each model is placed at a
 * random free spot through battleMap.addEnvEntity.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentSpawner
{
    private BattleMap battleMap;

    public EnvironmentSpawner(BattleMap battleMap, int num)
    {
        this.battleMap = battleMap;
        spawn(num);
    }

    public void spawn(int num)
    {
        IList<EnvironmentEntity> envEntities = Singleton<BattleMap>.Instance.getEnvEntities();
        int nNumObstacles = 0;
        for (int i = envEntities.Count - 1; i >= 0; --i)
        {
            if (envEntities[i].envModel.CountAsObstacle)
                ++nNumObstacles;
        }


        int maxTrees = GlobalsModel.FindByName("MAX_TREES_COUNT", 1).NumberValue;
        // For example, maxTrees 10 with 7 obstacles leaves diff 3, so a request of 5 is cut to 3.
        // A diff of 0 or less spawns nothing.
        int diff = maxTrees - nNumObstacles;

        Debug.Log("maxTrees " + maxTrees);

        if (diff <= 0)
            return;

        if (num > diff)
            num = diff;

        IList<EnvironmentModel> envModels = EnvironmentModel.getAllExcelRows();
        IList<ProportionValue<EnvironmentModel>> pValues = new List<ProportionValue<EnvironmentModel>>(envModels.Count);

        for (int i = 0; i < envModels.Count; i++)
        {
            double weight = envModels[i].RespawnWeight / 100.0f; // Env's contain an int-valued 0-100 probability weight
            ProportionValue<EnvironmentModel> pVal = ProportionValue.Create(weight, envModels[i]);
            pValues.Add(pVal);
        }

        IList<EnvironmentModel> envModelList = new List<EnvironmentModel>(num);

        IList<Point> availableSpots = new List<Point>(num);

        // Each draw is independent, so the same model can be chosen more than once.
        for (int i = 0; i < num; ++i)
        {
            EnvironmentModel delayModel = ProportionValue.ChooseByRandom(pValues);
            envModelList.Add(delayModel);
        }

        bool foundASpot = false;

        for (int k = 0; k < num; ++k)
        {
            int entityWidth = envModelList[k].Width;
            int entityHeight = envModelList[k].Height;
            int worldToCellFactor = 4;

            // colIter steps through y and row through x. Each upper bound is reduced by the
            // footprint size so the piece stays inside BUILDING_LIMIT_SPACE.
            for (int colIter = Constants.BUILDING_LIMIT_SPACE.fromBottom, colIterMax = Constants.BUILDING_LIMIT_SPACE.toTop - entityHeight; colIter < colIterMax; colIter += worldToCellFactor)
            {
                for (int row = Constants.BUILDING_LIMIT_SPACE.fromLeft, rIterMax = Constants.BUILDING_LIMIT_SPACE.toRight - entityWidth; row < rIterMax; row += worldToCellFactor)
                {

                    Point isOriginPoint = new Point(row, colIter);

                    // Tests a rectangle extended one cell left and down from the footprint, so
                    // spots touching an occupied cell on those sides are rejected.
                    foundASpot = !BattleMapGameEntity.isEntityAtCell(isOriginPoint + new Point(-1, -1), entityWidth + 1, entityHeight + 1);

                    if(foundASpot)
                    {
                        availableSpots.Add(isOriginPoint);
                    }
                }
            }

            int nSpotSize = availableSpots.Count;

            if (nSpotSize > 0)
            {
                // The integer Random.Range excludes its max, so any index from 0 to nSpotSize-1
                // can be picked. The piece is added with state Bottom, and the spot list is
                // cleared before the next model scans.
                int setSpot = Random.Range(0, nSpotSize);
                battleMap.addEnvEntity(EntityProcessor.EntityState.Bottom, envModelList[k], availableSpots[setSpot], AdminID.getNextValidID());
                availableSpots.Clear();
            }
            else
            {
                Debug.Log("No spot found for: " + envModelList[k]);
            }
        }
    }
}
