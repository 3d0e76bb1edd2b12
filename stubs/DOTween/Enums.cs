// Part of the DOTween stand-in: loop, update and rotation modes.
namespace DG.Tweening
{
	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum UpdateType
	{
		Normal,
		Late,
		Fixed,
		Manual
	}

	public enum RotateMode
	{
		/// <summary>Takes the shortest way to the end angles, never beyond 360.</summary>
		Fast,
		/// <summary>Goes to the end angles as given, even beyond 360.</summary>
		FastBeyond360,
		/// <summary>Adds the angles to the rotation, around the world axes.</summary>
		WorldAxisAdd,
		/// <summary>Adds the angles to the rotation, around the object's own axes.</summary>
		LocalAxisAdd
	}
}
