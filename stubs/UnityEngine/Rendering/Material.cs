// Stand-in for UnityEngine.Material and MaterialPropertyBlock: named colour properties, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Two lists rather than a dictionary, so that Instantiate gives the copy lists of its own.
        private List<string> colorNames = new List<string>();
        private List<Color> colorValues = new List<Color>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            colorNames.AddRange(source.colorNames);
            colorValues.AddRange(source.colorValues);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Color GetColor(string name)
        {
            int i = colorNames.IndexOf(name);
            return i >= 0 ? colorValues[i] : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value)
        {
            int i = colorNames.IndexOf(name);
            if (i >= 0) colorValues[i] = value;
            else { colorNames.Add(name); colorValues.Add(value); }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public MaterialPropertyBlock() { }

        internal MaterialPropertyBlock(MaterialPropertyBlock source) { CopyFrom(source); }

        public void SetColor(string name, Color value) { colors[name] = value; }

        internal void CopyFrom(MaterialPropertyBlock source)
        {
            colors.Clear();
            if (source == null) return;
            foreach (KeyValuePair<string, Color> c in source.colors) colors[c.Key] = c.Value;
        }
    }
}
