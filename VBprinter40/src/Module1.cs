/*
 * Keeps single key=value settings in UTF-8 INI files, rewriting the whole file on each write, and
 * converts colours and fonts to text and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;

namespace VBprinter40
{
	/// <summary>
	/// Scheme files are INI files (UTF-8): [section] and key=value lines; colours and fonts are stored as text.
	/// </summary>
	public static class Module1
	{
		public static void WriteINI(string section, string key, string value, string file)
		{
			List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
			int start = FindSection(lines, section);
			if (start < 0)
			{
				lines.Add("[" + section + "]");
				lines.Add(key + "=" + value);
			}
			else
			{
				int i = start + 1;
				while (i < lines.Count && !lines[i].StartsWith("["))
				{
					if (lines[i].StartsWith(key + "="))
					{
						lines[i] = key + "=" + value;
						break;
					}
					i++;
				}
				// Reached with no match, this inserts before the next header or at the end, so the
				// key stays in its section; after a replace, lines[i] is the key line and nothing
				// is inserted.
				if (i >= lines.Count || lines[i].StartsWith("["))
					lines.Insert(i, key + "=" + value);
			}
			File.WriteAllLines(file, lines.ToArray(), Encoding.UTF8);
		}

		public static string ReadINI(string section, string key, string defaultvalue, string file)
		{
			if (!File.Exists(file))
				return defaultvalue;
			string[] lines = File.ReadAllLines(file, Encoding.UTF8);
			int start = FindSection(new List<string>(lines), section);
			if (start < 0)
				return defaultvalue;
			for (int i = start + 1; i < lines.Length && !lines[i].StartsWith("["); i++)
			{
				if (lines[i].StartsWith(key + "="))
					return lines[i].Substring(key.Length + 1);
			}
			return defaultvalue;
		}

		private static int FindSection(List<string> lines, string section)
		{
			return lines.FindIndex(l => l.Trim() == "[" + section + "]");
		}

		public static string ConvertColorToString(Color c)
		{
			// An empty colour maps to empty text, others to the signed ARGB number; opaque red,
			// for example, is -65536.
			return c.IsEmpty ? "" : c.ToArgb().ToString();
		}

		public static Color ConvertStringToColor(string s)
		{
			// Non-numeric text throws FormatException here.
			return s == "" ? Color.Empty : Color.FromArgb(int.Parse(s));
		}

		public static string ConvertFontToString(Font f)
		{
			return f == null ? "" : TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(f);
		}

		public static Font ConvertStringToFont(string s)
		{
			return s == "" ? null : (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(s);
		}
	}
}
