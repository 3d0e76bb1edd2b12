/// <summary>
/// The list of a shop modal's packages, shown for the shop model it is given.
/// </summary>
public interface IShopListVM
{
	void AttachModel(ShopModel model);
}
