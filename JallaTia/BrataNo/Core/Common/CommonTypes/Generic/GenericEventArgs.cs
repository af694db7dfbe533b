/*
 * Wraps a single value of any type as event data, fixed at construction.
 */
using System;

namespace BrataNo.Core.Common.CommonTypes.Generic
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
