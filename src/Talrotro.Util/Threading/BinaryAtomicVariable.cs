namespace Talrotro.Util.Threading
{
    using System.Threading;

    // A flag that is set once, safely across threads.
    public class BinaryAtomicVariable
    {
        private int _value;

        public BinaryAtomicVariable(int initialValue)
        {
            this._value = initialValue;
        }

        // Sets the flag; returns whether it was already set.
        public bool Set()
        {
            return Interlocked.Exchange(ref this._value, 1) == 1;
        }
    }
}
