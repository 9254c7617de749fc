// Stand-in for the Spine runtime's AtlasPage: only named by TextureLoader (no atlas loading here).
namespace Spine {
    public class AtlasPage {
    }
}
