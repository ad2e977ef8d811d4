/*
 * UI element whose virtual GetTargetRectangle, in this base form, ignores layoutData and returns
 * the parent rectangle unchanged.
 */
using System;

using TalmeTia.Common;
using TalmeTia.Loaders;
using TalmeTia.Management;

namespace TalmeTia.Elements
{
    [System.Serializable]
    public class Panel : UIElement
    {

        public virtual Rectangle GetTargetRectangle(Rectangle parentRectangle, object layoutData)
        {
            return parentRectangle;
        }

    }

}
