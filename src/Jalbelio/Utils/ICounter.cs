/*
 * Start, stop, pause and resume calls for something that keeps count.
 */
namespace Jalbelio.Utils
{
	public interface ICounter
	{
		void StartCount();
		void StopCount();
		void PauseCount();
		void ResumeCount();
	}
}
