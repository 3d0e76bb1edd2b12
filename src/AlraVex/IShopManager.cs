using DRADAFEN;

namespace AlraVex
{
    /// <summary>
    /// Decides which currency shop opens.
    /// </summary>
    public interface IShopManager
    {
        ShopType GetValidShopToOpen();
        bool CanOpenConvertShopDuringRound();
    }
}
