using System.Collections.Generic;

/// <summary>
/// The gold or crystal tab of the resource shop: a ResourceCard for each store pack of that kind.
/// </summary>
public class ResourceShop : MemberList
{
	public bool Crystals;

	void OnEnable()
	{
		List<ProductVO> packs = Crystals ? ShopController.Instance.gemsPackList : ShopController.Instance.goldPackList;
		Load(packs.Count);
		for (int i = 0; i < packs.Count; i++)
		{
			ResourceCard card = (ResourceCard)CardList[i];
			card.SetPackKey(packs[i].packageName);
			card.SetPrices(Crystals ? packs[i].gems : packs[i].gold, 0, packs[i].price, packs[i].currency);
		}
	}
}
