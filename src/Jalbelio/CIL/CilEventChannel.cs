using Jalbelio.Events;

namespace Jalbelio.CIL
{
	/// <summary>
	/// The player document's syncs on the global bus.
	/// </summary>
	public class CilEventChannel : GameEvent
	{
		public class SyncStarted : CilEventChannel
		{
			public bool expectingNewIdentity;

			public SyncStarted(bool expectingNewIdentity)
			{
				this.expectingNewIdentity = expectingNewIdentity;
			}
		}

		/// <summary>
		/// success is false when the sync failed or its document was not taken.
		/// </summary>
		public class SyncFinished : CilEventChannel
		{
			public bool success;
			public CILManager cilManager;

			public SyncFinished(bool success, CILManager cilManager)
			{
				this.success = success;
				this.cilManager = cilManager;
			}
		}

		public class DocumentUpdate : CilEventChannel
		{
			public CILManager cilManager;
			public CILDocument cilDocument;

			public DocumentUpdate(CILManager cilManager, CILDocument cilDocument)
			{
				this.cilManager = cilManager;
				this.cilDocument = cilDocument;
			}
		}

		/// <summary>
		/// The document now belongs to another player than before.
		/// </summary>
		public class NewIdentity : CilEventChannel
		{
			public CILManager cilManager;
			public CILDocument cilDocument;

			public NewIdentity(CILManager cilManager, CILDocument cilDocument)
			{
				this.cilManager = cilManager;
				this.cilDocument = cilDocument;
			}
		}

		/// <summary>
		/// The player joined this game's project; firstProject when it is the player's first game.
		/// </summary>
		public class Register : CilEventChannel
		{
			public bool firstProject;

			public Register(bool firstProject)
			{
				this.firstProject = firstProject;
			}
		}
	}
}
