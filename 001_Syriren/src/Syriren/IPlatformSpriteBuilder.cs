/*
 * Contract for a platform sprite builder that takes scene and camera settings through separate
 * calls, appends graphical entity instances against a Database, and clears its sprites.
 */
namespace Syriren
{
    using DigitalDudeEditor;
    using Syriren.Renderer;
    using Syriren.Simulation.Databases;
    using MonoAndroidApplication1.Renderer;

    public interface IPlatformSpriteBuilder
    {
        void SetSceneProperties(SceneProperties scene);
        
        void AddToSpriteList(
            Database db,
            System.Collections.Generic.ICollection<Renderer.GraphicalEntities.GraphicalEntityInstance> instances
            );

        void ClearSprites();

        void SetCameraProperties(BasicCamera cam);
    }
}
