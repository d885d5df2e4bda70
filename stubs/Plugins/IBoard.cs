// Stand-in for the clipboard plug-in's interface (its boards are in src/UniClipboard.cs).
namespace jp.ne.donuts.uniclipboard
{
    public interface IBoard
    {
        void SetText(string str);
        string GetText();
    }
}
