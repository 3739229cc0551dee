/*
 * Defines a hot-reload entry point and a settings value, plus an abstract manager that injects
 * assemblies into the debuggee. When the process starts and the session options have hot reload
 * enabled, the manager hands the configured entry point to a subclass, together with the callback
 * to run there. That callback reads each assembly path the subclass lists and loads the bytes into
 * the target through the debugging helper. It also loads a sibling .pdb when one can be read, and
 * it reports false at the first assembly that fails. Subclasses supply SetEntryPoint and
 * GetAssembliesToLoad, while the base class owns the injection path.
 */
using System;
using System.Collections.Generic;
using Debugger.Common;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Evaluation;

namespace Mono.Debugging.Client.HotReload
{
  public struct EntryPoint
    {
        public string TypeName { get; }
        public string MethodName { get; }
        public IReadOnlyList<string> Parameters { get; }

        public EntryPoint(string typeName, string methodName, IReadOnlyList<string> parameters)
        {
            TypeName = typeName;
            MethodName = methodName;
            Parameters = parameters;
        }

        public void Deconstruct(out string typeName, out string methodName, out IReadOnlyList<string> parameters)
        {
            typeName = TypeName;
            methodName = MethodName;
            parameters = Parameters;
        }

        public override string ToString()
        {
            // Formats as Type.Method(params) with the parameters joined by ", ". For example,
            // TypeName "App", MethodName "Main" and Parameters ["string[]"] give
            // "App.Main(string[])".
            return $"{TypeName}.{MethodName}({StringUtil.Join(Parameters, ", ")})";
        }
    }

    public struct HotReloadInfo
    {
        public int Id { get; }
        public bool IsEnabled { get; }
        public int Port { get; }
        public string HostAddresses { get; }
        public EntryPoint EntryPoint { get; }

        public HotReloadInfo(int id, bool isEnabled, int port, string hostAddresses, EntryPoint entryPoint)
        {
            Id = id;
            IsEnabled = isEnabled;
            HostAddresses = hostAddresses;
            Port = port;
            EntryPoint = entryPoint;
        }
    }

    public abstract class HotReloadManagerBase<TContext, TType, TValue>
        where TContext : EvaluationContext
        where TType : class
        where TValue : class
    {
        private readonly Lifetime myLifetime;
        private readonly DebuggerSession<TContext, TType, TValue> mySession;
        private readonly IDebuggingHelper<TValue> myDebuggingHelper;

        protected JetBrains.Util.ILogger Logger { get; }

        public HotReloadManagerBase(Lifetime lifetime, JetBrains.Util.ILogger logger, DebuggerSession<TContext, TType, TValue> session, IRuntimeEventsManager runtimeEventsManager, IDebuggingHelper<TValue> debuggingHelper)
        {
            Logger = logger;
            myLifetime = lifetime;
            mySession = session;
            myDebuggingHelper = debuggingHelper;
            // AdviseOnce runs the handler for the first ProcessStarted signal within the lifetime.
            // The hot-reload options are therefore read when the process starts, not at
            // construction.
            runtimeEventsManager.ProcessStarted.AdviseOnce(lifetime, _ =>
            {
                var info = session.Options.HotReload;
                if (!info.IsEnabled) return;
                SetEntryPoint(info.EntryPoint, OnBreakpoint);
            });
        }

        protected abstract void SetEntryPoint(EntryPoint entryPoint, Func<TContext, bool> onBreakpoint);

        /// <summary>
        /// Returns true when every listed assembly was injected, which includes an empty list. It
        /// stops at the first null result, and assemblies injected before that one stay loaded.
        /// </summary>
        private bool OnBreakpoint(TContext evaluationContext)
        {
            var assemblies = GetAssembliesToLoad();
            foreach (var assembly in assemblies)
            {
                var injectAssembly = InjectAssembly(evaluationContext, assembly);
                if (injectAssembly is null)
                {
                    Logger.Error($"Could not inject assembly: {assembly}");
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Any exception, including a missing or unparsable assembly file, is logged and yields
        /// default, which is null because TValue is a class. OnBreakpoint treats that null as
        /// failure.
        /// </summary>
        protected TValue InjectAssembly(TContext context, string assemblyLocation)
        {
            try
            {
                var fsp = FileSystemPath.TryParse(assemblyLocation);

                // Looks for symbols beside the assembly by swapping the extension, so
                // "bin/App.dll" becomes "bin/App.pdb". Any read failure gives null, so the
                // assembly is still loaded without symbols.
                byte[] TryReadSymbols()
                {
                    try
                    {
                        return (fsp.ChangeExtension(".pdb")).ReadAllBytes();
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                var assembly = fsp.ReadAllBytes();
                var symbols = TryReadSymbols();

                // Loads the assembly using the stack frame of the context where the entry-point
                // callback was invoked.
                return myDebuggingHelper.LoadAssembly(context.StackFrame, assembly, symbols);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to inject assembly to target process");
                return default;
            }
        }

        protected abstract IEnumerable<string> GetAssembliesToLoad();
    }
}
