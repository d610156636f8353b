/*
 * Parameterless Exception subclass that carries no message or data of its own.
 */
using System;

namespace Dugen
{
    public class IterationException : Exception
    {
        public IterationException()
            : base() { }
    }
}
