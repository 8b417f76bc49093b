// A value with a weight, and a weighted random choice among such values.
using System.Collections.Generic;

public class ProportionValue<T>
{
    public double Proportion { get; private set; }
    public T Value { get; private set; }

    public ProportionValue(double proportion, T value)
    {
        Proportion = proportion;
        Value = value;
    }
}

public static class ProportionValue
{
    public static ProportionValue<T> Create<T>(double proportion, T value)
    {
        return new ProportionValue<T>(proportion, value);
    }

    // Each value is picked with a chance of its weight over the sum of the weights; zero or negative weights never.
    public static T ChooseByRandom<T>(IList<ProportionValue<T>> values)
    {
        double total = 0;
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].Proportion > 0)
            {
                total += values[i].Proportion;
            }
        }
        if (total <= 0)
        {
            return default(T);
        }

        double roll = UnityEngine.Random.value * total;
        T last = default(T);
        for (int i = 0; i < values.Count; i++)
        {
            if (values[i].Proportion <= 0)
            {
                continue;
            }
            last = values[i].Value;
            roll -= values[i].Proportion;
            if (roll < 0)
            {
                return last;
            }
        }
        return last;
    }
}
