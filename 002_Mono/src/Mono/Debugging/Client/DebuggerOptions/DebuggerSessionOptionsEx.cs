/*
 * Renders session options as a text dump through ReflectionDumper and appends how long the dump
 * took. Nested evaluation options are expanded as an indented brace block. Any exception becomes a
 * one-line failure message instead of propagating.
 */
using System;
using System.Text;
using JetBrains.Util;

namespace Mono.Debugging.Client.DebuggerOptions
{
    public static class DebuggerSessionOptionsEx
    {
        public static string DumpToString(this IDebuggerSessionOptions sessionOptions)
        {
            try
            {
                var sw = LocalStopwatch.StartNew();

                // Declared as null first so the lambda can pass itself on when it recurses into
                // nested evaluation options.
                ReflectionDumper.CustomFormatter customFormatter = null;
                customFormatter = new ReflectionDumper.CustomFormatter((StringBuilder sb, object o, in int indent) =>
                {
                    switch (o)
                    {
                        case IEvaluationOptions evaluationOptions:
                            sb.AppendLine("{");
                            // T is inferred as IEvaluationOptions here, so the dump lists the
                            // properties of that interface and the interfaces it inherits, not
                            // those of the runtime type.
                            ReflectionDumper.AppendProperties(sb, evaluationOptions, customFormatter, indent + 2);
                            // Lines up the closing brace with the indent of the property that owns
                            // the block.
                            sb.Append(' ', indent);
                            sb.Append("}");
                            return true;
                    }

                    return false;
                });

                var sb = new StringBuilder();
                sb.AppendLine(sessionOptions.GetType().Name + " dump");
                ReflectionDumper.AppendProperties(sb, sessionOptions, customFormatter, 2);
                
                sb.AppendLine();
                sb.AppendLine($"Dumped in {sw.ElapsedMilliseconds}ms");
                
                return sb.ToString();
            }
            catch (Exception e)
            {
                return sessionOptions.GetType().Name + " dump failed with exception: " + e.Message;
            }
        }
    }
}
