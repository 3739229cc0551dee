/*
 * Extension that adds the short source file name of every line breakpoint among the given break
 * events to a type-load filter builder, skipping other event kinds.
 */
using Mono.Debugging.Client;
using Mono.Debugging.Soft.TypeLoadHelp;

namespace Mono.Debugging.Soft.Utils
{
    public static class TypeLoadFilterBuilderUtil
    {

        public static TypeLoadFilterBuilder WithBreakEvent(this TypeLoadFilterBuilder builder,
            params BreakEvent[] breakEvents)
        {
            foreach (var breakEvent in breakEvents)
            {
                if (breakEvent is LineBreakpoint lineBreakpoint)
                {
                    builder.WithSourceFiles(lineBreakpoint.FileName.ShortName.Name);
                }
            }

            // Returns the same builder, so calls can be chained.
            return builder;
        }

    }
}
