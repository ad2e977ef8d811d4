/*
 * Implements IRequestRender by invoking the Action passed to its constructor each time
 * RequestRender is called.
 */
using Android.Opengl;
using System;
using Syriren;
using MonoAndroidApplication1;

namespace Syriren.AndroidOS {
    public class SurfaceViewRequester : IRequestRender {
        private Action requestor;

        public SurfaceViewRequester(Action requestor) {
            this.requestor = requestor;
        }

        public void RequestRender() {
            requestor();
        }
    }
}
