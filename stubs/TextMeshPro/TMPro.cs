// Stand-in for TextMesh Pro (TMPro): text components and the input field keep their text and colour and
// draw nothing; a sprite asset holds its sprites' names.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] protected string m_Text = string.Empty;

        /// <summary>Checks each typed character; '\0' drops it.</summary>
        public OnValidateInput onValidateInput { get; set; }

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }

    public class TMP_Asset : ScriptableObject
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public List<TMP_Sprite> spriteInfoList;
    }

    [Serializable]
    public class TMP_Sprite
    {
        public string name;
    }
}
