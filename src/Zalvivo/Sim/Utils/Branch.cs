using System;

namespace Zalvivo.Sim.Utils
{
    /// <summary>
    /// A two-way test: the selector's result picks the branch to run, 0 Left and any other value
    /// Right, and Validate returns that branch's answer.
    /// </summary>
    public class Branch<T1, T2>
    {
        Func<T1, T2, int> selector;
        Func<T1, T2, bool> left;
        Func<T1, T2, bool> right;

        public static Branch<T1, T2> Create(Func<T1, T2, int> selector)
        {
            return new Branch<T1, T2> { selector = selector };
        }

        public Branch<T1, T2> Left(Func<T1, T2, bool> branch)
        {
            left = branch;
            return this;
        }

        public Branch<T1, T2> Right(Func<T1, T2, bool> branch)
        {
            right = branch;
            return this;
        }

        public bool Validate(T1 a, T2 b)
        {
            return selector(a, b) == 0 ? left(a, b) : right(a, b);
        }
    }
}
