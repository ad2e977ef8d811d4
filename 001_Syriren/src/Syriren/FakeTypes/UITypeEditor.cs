/*
 * Empty class that lets attributes such as Editor in SimulatorDebug name UITypeEditor.
 */
using Android.Graphics;
using TalmeTia.Management;
using TalmeTia.Common;
using TalmeTia.Elements;
using Syriren.FakeAttributes;
using Syriren.Simulation.Worlds;

namespace Syriren.FakeTypes
{
    class UITypeEditor
    {
    }
}
