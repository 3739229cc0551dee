/*
 * Hot-reload component marked for the soft debugger type; its overridable start hook does nothing.
 */
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Soft.HotReload
{
    [DebuggerSessionComponent(typeof(SoftDebuggerType))]
    public class SoftHotReloadOperations
    {
        virtual public void OnStart(int id)
        {
        }
    }
}
