// Stand-in for the Spine runtime's AtlasPage: only named by the first commit's TextureLoader (no atlas loading here).
namespace Spine {
    public class AtlasPage {
    }
}
