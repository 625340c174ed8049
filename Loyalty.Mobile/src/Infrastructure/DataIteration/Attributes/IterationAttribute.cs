/*
 * Tags a class with an integer iteration number, which is read back through the Iteration
 * property.
 */
using System;

namespace Loyalty.Mobile.Infrastructure.DataIteration.Attributes
{
    public class IterationAttribute : Attribute
    {
        public int Iteration { get; }

        public IterationAttribute(int iteration)
        {
            Iteration = iteration;
        }
    }
}
