/*
 * Interns text that was built in a StringBuilder. String hashes the builder's characters and
 * reuses the cached string for that hash when its characters match. Otherwise it creates a new
 * string, which replaces the cached entry.
 */
using System.Collections.Generic;
using System.Text;

public static class GlobalStringCache
{
    static Dictionary<int, string> stringMap = new Dictionary<int, string>();
    static string emptyString = string.Empty;

    public static int GetHashCode(StringBuilder sb)
    {
        int hash = 0;
        int index = 0;
        int last = sb.Length - 1;
        // Computes hash*31 + c two characters per pass. For length 3, the loop adds indices 0 and
        // 1, and the check after the loop adds index 2.
        for (; index < last; index += 2)
        {
            hash = ((hash << 5) - hash) + sb[index];
            hash = ((hash << 5) - hash) + sb[index + 1];
        }
        ++last;
        if (index < last)
            hash = ((hash << 5) - hash) + sb[index];
        return hash;
    }

    public static string String(StringBuilder sb)
    {
        if (sb.Length == 0) return emptyString;
        int hash = GetHashCode(sb);
        string result;
        // On a hash collision, Matches fails, so the new string overwrites that slot.
        if (!stringMap.TryGetValue(hash, out result) || !Matches(result, sb))
        {
            string tmp = sb.ToString ();
            stringMap[hash] = tmp;
            result = tmp;
        }
        return result;
    }

    static bool Matches(string s, StringBuilder sb)
    {
        if (s.Length != sb.Length) return false;
        for (int i = 0; i < s.Length; i++)
            if (s[i] != sb[i]) return false;
        return true;
    }
}
