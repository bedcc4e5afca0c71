// Stand-in for TextMeshPro: text holders. Links written as <link="id">text</link> are found in
// the text; a link's place is the text's own rect, as no glyphs are laid out.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Left = 4097, Center = 4098, Right = 4100 }

    public struct TMP_LinkInfo
    {
        public string linkId;
        public string linkText;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;
    }

    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public float fontSize { get; set; } = 36f;
        public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();

        public void ForceMeshUpdate()
        {
            var links = new List<TMP_LinkInfo>();
            foreach (Match m in Regex.Matches(text ?? "", "<link=\"?([^\">]*)\"?>(.*?)</link>"))
                links.Add(new TMP_LinkInfo { linkId = m.Groups[1].Value, linkText = m.Groups[2].Value });
            textInfo = new TMP_TextInfo { linkInfo = links.ToArray(), linkCount = links.Count };
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // The first link of a text whose rect holds the point, else -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text.textInfo.linkCount == 0) return -1;
            RectTransform rt = text.rectTransform;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, position, camera, out Vector2 local)) return -1;
            return rt.rect.Contains(local) ? 0 : -1;
        }
    }
}
