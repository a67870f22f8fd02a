// Stand-in for MonoMod.RuntimeDetour: a Hook records the method it detours and the method it points to;
// no code is patched at run time.
using System;
using System.Reflection;

namespace MonoMod.RuntimeDetour
{
    public class Hook : IDisposable
    {
        public MethodBase Source { get; }
        public MethodInfo Target { get; }
        public bool IsApplied { get; private set; }

        public Hook(MethodBase from, MethodInfo to)
        {
            Source = from ?? throw new ArgumentNullException(nameof(from));
            Target = to ?? throw new ArgumentNullException(nameof(to));
            IsApplied = true;
        }

        public void Dispose() => IsApplied = false;
    }
}
