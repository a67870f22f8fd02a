/*
 * Carries the provider given to an async full cache callback and reads its filler parameter as a
 * typed value.
 */
using System;
using Lanlavik.Data.Internal;
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    public class AsyncFullCacheCallBackEventArgs : EventArgs
    {
        public IObjectProvider Provider { get; private set; }

        public AsyncFullCacheCallBackEventArgs(IObjectProvider provider)
        {
            Provider = provider;
        }

        public T GetParameter<T>(out T parameter)
        {
            // Both casts throw on a type mismatch.
            var filler = (AsyncCacheFillerBase)Provider;
            parameter = (T)filler.Parameter;
            return parameter;
        }
    }

}
