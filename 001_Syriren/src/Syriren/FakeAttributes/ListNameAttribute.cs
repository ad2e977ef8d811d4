/*
 * Attribute with a single string argument, which its constructor ignores.
 */
using System;

namespace Syriren.FakeAttributes
{
    class ListNameAttribute : Attribute
    {
        public ListNameAttribute(string str)
        {
        }
    }
}
