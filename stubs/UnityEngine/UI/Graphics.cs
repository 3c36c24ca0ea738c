// Stand-in for the uGUI graphics the game uses (UnityEngine.UI.Text and RawImage): their content kept; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public virtual Texture mainTexture
        {
            get { return material != null ? material.mainTexture : null; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public override Texture mainTexture
        {
            get { return font != null && font.material != null ? font.material.mainTexture : base.mainTexture; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public override Texture mainTexture
        {
            // Null when no texture is set; uGUI then falls back to the material's texture or a
            // white one.
            get { return texture; }
        }
    }
}
