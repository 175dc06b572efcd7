// Stand-in for UnityEngine.TextAsset (Unity engine): a text file imported as an asset, holding its text.
namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? string.Empty; }

        public string text { get; }
    }
}
