///
///     This file contains shared stuff e.g. acts like a big resource file to be used across the entire
///     project.
///
namespace Syriren
{
using System;

    internal static class GlobalStrings
    {
        public const string TravelDirection = "TravelDir";
        public const string Random = "<Random>";
        public const string Character = "Character";
    }
}
