// A small INI-style settings file ("key=value" lines, ';' comments, "[section]" headers kept as they are),
// read and written under the streaming-assets folder through InputOutputString.
using System.Collections.Generic;
using System.Text;

public class IniParser
{
    // One line of the file; key is null for lines that are not settings (blank lines, sections, loose comments).
    private class Entry
    {
        public string key;
        public string value;
        public string comment;
        public string rawLine;
    }

    private readonly List<Entry> entries = new List<Entry>();

    public IniParser(string fileName)
    {
        string text = InputOutputString.readFile(fileName);
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        string pendingComment = null;
        foreach (string rawLine in text.Replace("\r\n", "\n").Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.StartsWith(";") || line.StartsWith("#"))
            {
                flushComment(ref pendingComment);
                pendingComment = line.Substring(1).Trim();
                continue;
            }

            int eq = line.IndexOf('=');
            if (eq > 0 && !line.StartsWith("["))
            {
                // A comment right above a setting belongs to it.
                entries.Add(new Entry { key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim(), comment = pendingComment });
                pendingComment = null;
                continue;
            }

            flushComment(ref pendingComment);
            entries.Add(new Entry { rawLine = rawLine.TrimEnd() });
        }
        flushComment(ref pendingComment);

        // The split leaves an empty last line when the file ends with a newline.
        if (entries.Count > 0 && entries[entries.Count - 1].key == null && entries[entries.Count - 1].rawLine.Length == 0)
        {
            entries.RemoveAt(entries.Count - 1);
        }
    }

    private void flushComment(ref string pendingComment)
    {
        if (pendingComment != null)
        {
            entries.Add(new Entry { rawLine = "; " + pendingComment });
            pendingComment = null;
        }
    }

    // Changes the value if the key is there, else adds the setting at the end.
    public void Set(string key, string value, string comment = null)
    {
        Entry entry = find(key);
        if (entry == null)
        {
            entry = new Entry { key = key };
            entries.Add(entry);
        }
        entry.value = value;
        if (comment != null)
        {
            entry.comment = comment;
        }
    }

    // Removes the setting and its comment.
    public void Remove(string key)
    {
        Entry entry = find(key);
        if (entry != null)
        {
            entries.Remove(entry);
        }
    }

    public void saveWithWWW(string fileName)
    {
        InputOutputString.saveFile(fileName, ToString());
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (Entry entry in entries)
        {
            if (entry.key == null)
            {
                sb.Append(entry.rawLine).Append('\n');
                continue;
            }
            if (!string.IsNullOrEmpty(entry.comment))
            {
                sb.Append("; ").Append(entry.comment).Append('\n');
            }
            sb.Append(entry.key).Append('=').Append(entry.value).Append('\n');
        }
        return sb.ToString();
    }

    private Entry find(string key)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].key == key)
            {
                return entries[i];
            }
        }
        return null;
    }
}
