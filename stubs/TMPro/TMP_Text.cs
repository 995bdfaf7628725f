// Stand-in for TextMeshPro's TMP_Text and TextMeshPro: a Graphic that holds its text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }

    public class TextMeshPro : TMP_Text { }
}
