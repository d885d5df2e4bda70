using System.Collections.Generic;

/// <summary>
/// The chat's banned words (the server's word list, loaded by MixDataManager).
/// </summary>
public static class RegWords
{
    public static List<string> words = new List<string>();

    /// <summary>
    /// Empty entries of the list match nothing.
    /// </summary>
    public static bool ContainKeyWords(string text)
    {
        foreach (string word in words)
        {
            string w = word.Trim();
            if (w.Length > 0 && text.Contains(w))
                return true;
        }
        return false;
    }
}
