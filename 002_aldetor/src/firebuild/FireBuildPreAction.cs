/*
 * An attribute that applies only to methods and carries an integer Order set through its
 * constructor.
 */
using System;

namespace aldetor.firebuild
{
    [AttributeUsage(AttributeTargets.Method)]
    public class FireBuildPreAction : Attribute
    {
        public int Order;

        public FireBuildPreAction(int _order)
        {
            Order = _order;
        }
    }
}
