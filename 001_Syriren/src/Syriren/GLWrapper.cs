namespace Syriren
{
    using Javax.Microedition.Khronos.Opengles;

    public interface GLWrapper {

        /**
         * Wraps a gl interface in another gl interface.
         * @param gl a GL interface that is to be wrapped.
         * @return either the input argument or another GL object that wraps the input argument.
         */
        IGL wrap(IGL gl);
    }
}
