/*
 * Event arguments that carry one instance of T, set at construction and replaceable afterwards.
 */
using System;

namespace taltaTro.Hurricane.InterOp.EventArgs
{
    public class TypeLoadedEventArgs<T> : System.EventArgs
    {
        public T LoadedInstance { get; set; }

        public TypeLoadedEventArgs(T instance)
        {
            LoadedInstance = instance;
        }
    }
}
