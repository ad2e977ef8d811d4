/*
 * Plain serializable width and height pair of floats, with no behaviour.
 */
using System;

namespace TalmeTia.Common
{
    [System.Serializable]
    public struct Size
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
