// Stand-in for the render pipeline's post-processing Volume (UnityEngine.Rendering): only the
// blend weight the game sets; nothing is rendered.
namespace UnityEngine.Rendering {
    public class Volume : MonoBehaviour {
        public float weight = 1f;
    }
}
