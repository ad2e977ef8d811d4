/*
 * Single-method contract through which a caller asks the implementer to render again.
 */
namespace Syriren.AndroidOS
{
    public interface IRequestRender {
        void RequestRender();
    }
}
