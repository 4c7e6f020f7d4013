// Stand-in for TextMesh Pro (TextMeshPro 3D text component and TextMeshProFont asset): plain state.
using UnityEngine;

namespace TMPro
{
    /// <summary>A signed-distance-field font asset with its own material.</summary>
    public class TextMeshProFont : Object
    {
        public Material material;

        public TextMeshProFont()
        {
            material = new Material(Shader.Find("TMPro/Distance Field"));
        }
    }

    public class TextMeshPro : Component
    {
        private string m_text = "";
        [SerializeField] private TextMeshProFont m_fontAsset;
        private Color m_color = Color.white;
        private Color32 m_faceColor = new Color32(255, 255, 255, 255);
        private Color32 m_outlineColor = new Color32(0, 0, 0, 255);

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public TextMeshProFont font
        {
            get => m_fontAsset;
            set => m_fontAsset = value;
        }

        public Color color
        {
            get => m_color;
            set => m_color = value;
        }

        public Color32 faceColor
        {
            get => m_faceColor;
            set => m_faceColor = value;
        }

        public Color32 outlineColor
        {
            get => m_outlineColor;
            set => m_outlineColor = value;
        }

        public void UpdateFontAsset()
        {
            // No renderer here, so nothing takes up the font asset's material.
        }
    }
}
