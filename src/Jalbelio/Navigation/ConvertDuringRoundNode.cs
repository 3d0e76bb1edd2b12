namespace Jalbelio.Navigation
{
	/// <summary>
	/// Opens the shop that converts currency into magic during a round (ConvertDuringRoundModal).
	/// </summary>
	public class ConvertDuringRoundNode : Node
	{
		public override bool IsValid(object args)
		{
			return true;
		}

		public override void Attach(MHScreen screen, object args)
		{
			AttachModalWithCallback(GetResourceSlug("ConvertDuringRoundShop"), screen);
		}

		public override void Deattach(MHScreen screen, object args)
		{
		}

		public override string GetFeatureSlug()
		{
			return "ShopModals";
		}
	}
}
