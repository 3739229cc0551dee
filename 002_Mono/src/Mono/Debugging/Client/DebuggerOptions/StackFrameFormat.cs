/*
 * Holds stack-frame display switches as get-only properties. Line, ParameterNames and
 * ParameterTypes default to true, Module and ParameterValues to false, and ExternalCode to null.
 * Instances are built only from those defaults or by copying another instance.
 */
namespace Mono.Debugging.Client.DebuggerOptions
{
	public class StackFrameFormat
	{
		public bool Line
		{
			get;
		} = true;

		public bool Module
		{
			get;
		} = false;

		public bool ParameterNames
		{
			get;
		} = true;

		public bool ParameterTypes
		{
			get;
		} = true;

		public bool ParameterValues
		{
			get;
		}

		public bool? ExternalCode
		{
			get;
		}

    public StackFrameFormat()
    {
    }

    /// <summary>
    /// Copies all six properties, including a null ExternalCode.
    /// </summary>
    public StackFrameFormat(StackFrameFormat copy)
		{
			Line = copy.Line;
			Module = copy.Module;
			ParameterNames = copy.ParameterNames;
			ParameterTypes = copy.ParameterTypes;
			ParameterValues = copy.ParameterValues;
			ExternalCode = copy.ExternalCode;
		}

		public override string ToString()
		{
			// Lists five of the six properties. ExternalCode does not appear in the text.
			return $"{nameof(Line)}: {Line}, {nameof(Module)}: {Module}, {nameof(ParameterNames)}: {ParameterNames}, {nameof(ParameterTypes)}: {ParameterTypes}, {nameof(ParameterValues)}: {ParameterValues}";
		}
	}
}
