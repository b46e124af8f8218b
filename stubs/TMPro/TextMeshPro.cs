// Stands in for TextMesh Pro (TMPro): a TextMeshPro component that draws nothing and keeps its text and colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;

        public Color color = Color.white;
    }
}
