using System;

namespace zaltanix.idlecats
{
    /// <summary>A research of a farm, or a premium research of the player: its level over its definition.</summary>
    public class ResearchModel
    {
        public ResearchModel(ResearchDynamicModel dynamicModel, ResearchStaticModel staticModel)
        {
            this.dynamicModel = dynamicModel;
            this.staticModel = staticModel;
        }

        public ResearchDynamicModel dynamicModel { get; }

        public ResearchStaticModel staticModel { get; }

        public string templateId => staticModel.id;

        public int level
        {
            get => dynamicModel.level;
            set => dynamicModel.level = value;
        }

        public int tier => staticModel.tier;

        public ResearchStaticModel.eResearchType type => staticModel.type;

        /// <summary>The price of the next level: the price for that farm type index (the last one for higher indexes) times price_increase for each level bought.</summary>
        public double GetPrice(int index = 0)
        {
            double[] prices = staticModel.prices;
            if (prices == null || prices.Length == 0)
            {
                return 0;
            }
            double basePrice = prices[Math.Min(Math.Max(index, 0), prices.Length - 1)];
            return Math.Floor(basePrice * Math.Pow(staticModel.price_increase <= 0 ? 1 : staticModel.price_increase, level));
        }

        /// <summary>What the research gives at its level.</summary>
        public float GetBonusValue() => GetBonusValue(level);

        public float GetBonusValue(int atLevel)
        {
            float[] values = staticModel.values;
            if (values == null || values.Length == 0)
            {
                return 0;
            }
            return values[Math.Min(Math.Max(atLevel, 0), values.Length - 1)];
        }

        /// <summary>What the next level gives, as the research's description shows it.</summary>
        public string GetDescriptionValue() => Format(GetBonusValue(Math.Min(level + 1, staticModel.max_level)));

        /// <summary>What the research gives now, as its widget shows it.</summary>
        public string GetBonus() => Format(GetBonusValue());

        /// <summary>A multiplier shows as a percentage (0.25 as "25%"), a count as a number.</summary>
        private string Format(float value)
        {
            string name = type.ToString();
            if (name.EndsWith("_MULT") || name.EndsWith("_MULT_IT") || name.EndsWith("_BONUS"))
            {
                return (value * 100f).ToDotSeparated("N0") + "%";
            }
            return value.ToDotSeparated("N0");
        }
    }
}
