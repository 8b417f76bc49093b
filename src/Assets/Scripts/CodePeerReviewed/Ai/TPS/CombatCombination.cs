/*
 * Collects the distinct combat size combinations found in a set of models. Each triple is the
 * attacker's width, its attack range and the target's width. Unit-vs-unit data pairs every unit
 * with every unit, itself included. Unit-vs-building data pairs every unit with every building,
 * using BuildingW as the target width. Each create call replaces its list, and a linear scan drops
 * duplicates, so each list keeps first-seen order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarnoVik.Ai.TPS
{
    public class CombatCombination
    {
        /// <summary>
        /// Plain value triple. equals compares all three fields, so two triples with the same
        /// numbers count as one combination.
        /// </summary>
        public struct CombatData
        {
            public int ownerSize;
            public int ownerRange;
            public int targetSize;

            public CombatData(int ownerSize, int ownerRange, int targetSize)
            {
                this.ownerSize = ownerSize;
                this.ownerRange = ownerRange;
                this.targetSize = targetSize;
            }

            public bool equals(CombatData other)
            {
                return ownerSize == other.ownerSize && ownerRange == other.ownerRange && targetSize == other.targetSize;
            }

            public string toString()
            {
                return "OwnerSize " + ownerSize + " OnwerRange " + ownerRange + " TargetSize " + targetSize;
            }
        }

        /// <summary>
        /// While this stays false, no log line is written for newly added triples.
        /// </summary>
        private static bool SHOW_DEBUGGING_MESSAGES = false;
        public IList<CombatData> unitVsUnitCombatData;
        /// <summary>
        /// Stays null until createUnitsVsBuildingCombinationsCombatData runs, because the
        /// constructor only creates the unit-vs-unit list.
        /// </summary>
        public IList<CombatData> unitVsBuildingCombatData;

        public CombatCombination()
        {
            unitVsUnitCombatData = new List<CombatData>();
        }

        /// <summary>
        /// For n models, n*n ordered pairs are tried. For example, widths 1 and 2, both with range
        /// 3, give (1,3,1), (1,3,2), (2,3,1) and (2,3,2). A third model equal to the first adds
        /// nothing.
        /// </summary>
        public void createUnitsVsUnitsCombinationsCombatData(IList<UnitModel> unitModels)
        {
            this.unitVsUnitCombatData = new List<CombatData>();
            int unitsCount = unitModels.Count;
            for (int u = 0; u < unitsCount; u++)
            {
                UnitModel umodel = unitModels[u];
                for (int u2 = 0; u2 < unitsCount; u2++)
                {
                    UnitModel umodel2 = unitModels[u2];
                    CombatData combatDt = createCombatData(umodel.Width, umodel.AttackRange, umodel2.Width);
                    // we just want unique combinations
                    if (addCombatDataIfNotAdded(combatDt, unitVsUnitCombatData) && SHOW_DEBUGGING_MESSAGES)
                    {
                        Debug.Log("Added UnitvsUnit: " + combatDt.toString());
                    }
                }
            }
        }

        /// <summary>
        /// Tries units times buildings pairs. Two buildings with the same BuildingW produce the
        /// same triple for a given unit, so only the first is kept.
        /// </summary>
        public void createUnitsVsBuildingCombinationsCombatData(IList<UnitModel> unitModels, IList<BuildingModel> buildingModels)
        {
            this.unitVsBuildingCombatData = new List<CombatData>();
            int unitsCount = unitModels.Count;
            int buildingsCount = buildingModels.Count;
            for (int u = 0; u < unitsCount; u++)
            {
                UnitModel umodel = unitModels[u];
                for (int b = 0; b < buildingsCount; b++)
                {
                    BuildingModel bmodel = buildingModels[b];
                    CombatData combatDt = createCombatData(umodel.Width, umodel.AttackRange, bmodel.BuildingW);
                    // we just want unique combinations
                    if (addCombatDataIfNotAdded(combatDt, unitVsBuildingCombatData) && SHOW_DEBUGGING_MESSAGES)
                    {
                        Debug.Log("Added UnitVsBuilding: " + combatDt.toString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if the unit-vs-building list has never been built.
        /// </summary>
        public IList<CombatData> getUnitVsBuildingCombatData()
        {
            return unitVsBuildingCombatData;
        }

        public IList<CombatData> getUnitVsUnitCombatData()
        {
            return unitVsUnitCombatData;
        }

        private CombatData createCombatData(int width, int attackRange, int targetWidth)
        {
            return new CombatData(width, attackRange, targetWidth);
        }

        /// <summary>
        /// Returns true only when the triple was new and appended, and that result gates the debug
        /// log.
        /// </summary>
        private bool addCombatDataIfNotAdded(CombatData combatD, IList<CombatData> combatDts)
        {
            if (!contains(combatDts, combatD))
            {
                combatDts.Add(combatD);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear search with equals, so each pair tried scans up to the whole list built so far.
        /// </summary>
        private bool contains(IList<CombatData> convatCombinations, CombatData convatData)
        {
            int combatsCount = convatCombinations.Count;
            for (int i = 0; i < combatsCount; i ++)
            {
                if (convatCombinations[i].equals(convatData))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
