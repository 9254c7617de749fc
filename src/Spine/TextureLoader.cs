/*
 * Contract to load a texture by path for an atlas page, and to unload a texture.
 */
namespace Spine {
    public interface TextureLoader {
        void Load (AtlasPage page, string path);

        void Unload (object texture);
    }
}
