/*
 * Rank reward data: top-one item IDs, item counts by ID, and requirement texts.
 */
using System.Collections.Generic;

public interface IRankUIRewardData
{
    List<int> GetRankTopOneItems();

    Dictionary<int, int> GetRankTopOneRewardItems();

    List<string> GetRequirementDesc();
}
