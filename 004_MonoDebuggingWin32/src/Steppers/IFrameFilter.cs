/*
 * Interface deciding, frame by frame, whether a frame should be skipped.
 */
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Steppers
{
	public interface IFrameFilter
	{
		bool SkipFrame (ICorFrame frame);
	}
}
