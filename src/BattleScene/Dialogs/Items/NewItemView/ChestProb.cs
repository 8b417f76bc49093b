using System.Collections.Generic;

// Rolls the item a chest (ChestModel) gives: first a quality, weighted by the chest's probabilities
// for the kind of roll, then an item of that quality, of the chest's category and levels.
// Choosen: the item won; CloseCall: the near misses beside it on the roulette; Others: the rest.
public class ChestProb
{
    public enum ProbType
    {
        Choosen,
        CloseCall,
        Others,
    }

    private static readonly string[] QUALITIES = { ItemModel.NORMAL, ItemModel.RARE, ItemModel.EPIC, ItemModel.LEGENDARY };

    private System.Random _random;

    public ChestProb() : this(new System.Random())
    {
    }

    public ChestProb(System.Random random)
    {
        _random = random;
    }

    public ItemModel getBestItemModel(ChestModel chest, ProbType type)
    {
        int[] weights = getWeights(chest, type);
        int total = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            total += weights[i];
        }

        int quality = 0;
        if (total > 0)
        {
            int roll = _random.Next(total);
            while (roll >= weights[quality])
            {
                roll -= weights[quality];
                quality++;
            }
        }

        // The rolled quality, or the nearest lower one that the chest can give.
        for (int q = quality; q >= 0; q--)
        {
            List<ItemModel> candidates = getCandidates(chest, QUALITIES[q]);
            if (candidates.Count > 0)
            {
                return candidates[_random.Next(candidates.Count)];
            }
        }
        return null;
    }

    private static int[] getWeights(ChestModel chest, ProbType type)
    {
        switch (type)
        {
            case ProbType.Choosen:
                return new int[] { chest.ChoosenNormalItemProbability, chest.ChoosenRareItemProbability,
                    chest.ChoosenEpicItemProbability, chest.ChoosenLegendaryItemProbability };
            case ProbType.CloseCall:
                return new int[] { chest.CloseCallNormalItemProbability, chest.CloseCallRareItemProbability,
                    chest.CloseCallEpicItemProbability, chest.CloseCallLegendaryItemProbability };
            default:
                return new int[] { chest.OthersNormalItemProbability, chest.OthersRareItemProbability,
                    chest.OthersEpicItemProbability, chest.OthersLegendaryItemProbability };
        }
    }

    private static List<ItemModel> getCandidates(ChestModel chest, string quality)
    {
        List<ItemModel> candidates = new List<ItemModel>();
        foreach (ItemModel model in BaseModel<ItemModel>.getAllExcelRows())
        {
            if (model.Valid && !model.ContainsItem && model.Type == quality && model.ItemCategory == chest.ItemCategory
                && model.Level >= chest.MinItemLevel && model.Level <= chest.MaxItemLevel)
            {
                candidates.Add(model);
            }
        }
        return candidates;
    }
}
