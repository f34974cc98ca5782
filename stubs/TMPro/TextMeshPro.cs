// Stand-in for TextMesh Pro's 3D text component: holds its text, colour and sorting order.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
        public int sortingOrder;
    }
}
