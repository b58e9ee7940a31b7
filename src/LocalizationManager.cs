using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Looks texts up in the string table (Strings.txt, one "group,id=text" a line), read once.
/// </summary>
public static class LocalizationManager
{
	private static Dictionary<string, string> m_Strings = null;

	public static string GetString(int group, int id)
	{
		if (m_Strings == null)
		{
			m_Strings = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Strings.txt")))
			{
				int equals = line.IndexOf('=');
				m_Strings[line.Substring(0, equals)] = line.Substring(equals + 1);
			}
		}
		return m_Strings[group + "," + id];
	}

	/// <summary>
	/// Replaces each <stringid:G,N> in the text with GetString(G, N).
	/// </summary>
	public static string LocalizeString(string text)
	{
		return Regex.Replace(text, @"<stringid:(\d+),(\d+)>", match => GetString(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value)));
	}
}
