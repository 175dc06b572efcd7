/*
 * Converts delimited text into Phase records and back. Parse reads line by line, lets an optional
 * "sep=X" first line choose the separator, splits each other line into key, phrase and
 * observation, and turns a literal backslash-n into a real newline. ParseFromFolder parses every
 * .csv under a folder below the Assets data path and prefixes each key with the file's relative
 * path. ToText and the write methods go the other way, escaping newlines and writing a sep=
 * header.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Renbevan.LocalizationTool
{

[System.Serializable]
public struct Phase
{
    public string key;
    [Multiline(4)]
    public string phrase;
    public string observation;


    public Phase(string key, string phrase)
    {
        this.key = key;
        this.phrase = phrase;
        this.observation = string.Empty;
    }

    public Phase(string key, string phrase, string observation)
    {
        this.key = key;
        this.phrase = phrase;
        this.observation = observation;
    }

    public override string ToString() => $"{key},{phrase},{observation}";
}


public static class Parser
{
    private const char DEFAULT_SEPARETOR = ';';

    public static Phase[] Parse(string rawFile, char separetor = DEFAULT_SEPARETOR)
    {
        List<Phase> phases = new List<Phase>();

        // Counts every physical line, blanks included, so a sep= line is recognised only as the
        // very first line.
        int currentLine = -1;

        System.IO.StringReader stringReader = new StringReader(rawFile);
        string line;
        while ((line = stringReader.ReadLine()) != null)
        {
            currentLine++;

            // A line of only spaces or tabs is skipped as a blank one.
            if (string.IsNullOrWhiteSpace(line)) // empty line
                continue;

            line = line.Trim();

            if (currentLine == 0 && IsSeparetorDefinition(line))
            {
                separetor = GetSeparetor(line);
                continue;
            }

            // The escape is undone before splitting, and columns after the third are dropped.
            // Example: "menu;Play\nnow;tip" gives key menu, phrase "Play", newline, "now", and
            // observation tip.
            var splitedLine = line.Replace("\\n", "\n").Split(separetor);

            var obs = string.Empty;
            var phrase = string.Empty;
            var key = string.Empty;

            // Split always yields at least one item, so every non-blank line adds a phase; a line
            // with no separator becomes a key with an empty phrase.
            if (splitedLine.Length > 0)
                key = splitedLine[0];

            if (splitedLine.Length > 1)
                phrase = splitedLine[1].Trim();

            if (splitedLine.Length > 2)
                obs = splitedLine[2];

            var phase = new Phase(key, phrase, obs);

            phases.Add(phase);
        }

        stringReader.Close();

        return phases.ToArray();
    }

    /// <summary>
    /// Returns the character at index 4, just after "sep="; Parse calls it only after
    /// IsSeparetorDefinition has passed.
    /// </summary>
    public static char GetSeparetor(string line)
    {
        if (string.IsNullOrEmpty(line))
            return DEFAULT_SEPARETOR;

        line = line.Trim();

        int index = "sep=".Length;
        return line[index];
    }

    public static bool IsSeparetorDefinition(string line)
    {
        line = line.Trim();
        // Exactly five characters, so "sep=;" matches while "sep=ab" is read as a data line.
        return line.StartsWith("sep=") && line.Length == 5;
    }

    public static Phase[] ParseFromFolder(string rootPath)
    {
        // Application.dataPath already ends in Assets, so the prefix is dropped to avoid doubling
        // it.
        if (rootPath.StartsWith("Assets/"))
        {
            rootPath = rootPath.Substring("Assets/".Length);
        }

        string path = Path.Combine(Application.dataPath, rootPath);
        var files = Directory.GetFiles(path, "*.csv", SearchOption.AllDirectories);

        List<Phase> phases = new List<Phase>();

        foreach (var file in files)
        {
            var filePhases = Parse(File.ReadAllText(file));
            for (int i = 0; i < filePhases.Length; i++)
            {
                // Example: root Assets/Loc, file menu/main.csv below it, key play gives
                // menu/main/play; any backslashes become slashes.
                var fileName = file.Substring(path.Length + 1);

                fileName = fileName.Remove(fileName.Length - ".csv".Length) + "/";
                fileName = Regex.Replace(fileName, @"\\+", "/");

                filePhases[i].key = fileName + filePhases[i].key;
            }

            phases.AddRange(filePhases);
        }

        return phases.ToArray();
    }

    public static Phase[] ParseFromFile(string filePath)
    {
        var fullPath = Path.Combine(Application.dataPath, filePath);
        var file = File.ReadAllText(fullPath);

        return Parse(file, DEFAULT_SEPARETOR);
    }

    public static string ToText(Phase[] phases, bool includeSeparetor = true, char separetor = DEFAULT_SEPARETOR)
    {
        var stringBuilder = new StringBuilder();

        if (includeSeparetor)
            stringBuilder.AppendLine("sep=" + separetor);

        foreach (Phase phase in phases)
        {
            string line = $"{phase.key}{separetor}{phase.phrase}{separetor}{phase.observation}";
            // Applies to the whole line, so newlines in keys and observations are escaped too,
            // letting Parse read them back.
            line = line.Replace("\n", "\\n");

            stringBuilder.AppendLine(line);
        }

        // Trim removes the trailing newline after the last line.
        return stringBuilder.ToString().Trim();
    }

    public static void WriteToTextFile(Phase[] phases, string path)
    {
        var fullPath = Path.Combine(Application.dataPath, path); 
        WriteToTextFileFullPath(phases, fullPath);
    }

    public static void WriteToTextFileFullPath(Phase[] phases, string fullPath)
    {
        var text = ToText(phases, true, DEFAULT_SEPARETOR);
        File.WriteAllText(fullPath, text, Encoding.UTF8);
    }
}

}
