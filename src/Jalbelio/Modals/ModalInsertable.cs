using Jalbelio.Base;

namespace Jalbelio.Modals
{
	/// <summary>
	/// The root of a modal's content: its labels and the modal it is shown in.
	/// </summary>
	public class ModalInsertable : Insertable
	{
		public string[] labels = new string[0];
		public ModalViewModel modalView;
	}
}
