/*
 * Loads Strings.txt from the executable's folder once, in the static constructor, and translates
 * keys by indexing that StringList.
 */
using System.IO;
using PhotoSketcher;

namespace PhotoSketcher
{
	public static class Strings
	{
		private static StringList stringList;

		static Strings()
		{
			stringList = new StringList();
			stringList.LoadFromFile(Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Strings.txt"));
		}

		public static string Translate(string key)
		{
			return stringList[key];
		}
	}
}
