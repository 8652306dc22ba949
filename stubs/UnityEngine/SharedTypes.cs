// Stand-in for Unity's engine types that several modules share; each module's stand-in file adds its members to these partial classes.
namespace UnityEngine
{
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class RenderTexture : Texture { }
    public partial class Sprite : Object { }
    public partial class Material : Object { }
    public partial class Shader : Object { }
    public partial class Font : Object { }
    public partial class Mesh : Object { }
    public partial class Renderer : Component { }
    public partial class Collider : Component { }
    public partial class Rigidbody : Component { }
    public partial class Camera : Behaviour { }
    public partial class Light : Behaviour { }
    public partial class AudioClip : Object { }
    public partial class AudioBehaviour : Behaviour { }
    public partial class AudioSource : AudioBehaviour { }
    public partial class Animator : Behaviour { }
    public partial class RectTransform : Transform { }
    public partial class Canvas : Behaviour { }
}
