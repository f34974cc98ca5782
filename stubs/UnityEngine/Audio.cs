// Stands in for Unity's engine API (UnityEngine): AudioSource and AudioClip (nothing is heard).
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;
        public void PlayOneShot(AudioClip clip) { }
    }
}
