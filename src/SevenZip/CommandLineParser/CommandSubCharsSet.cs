/*
 * Plain data holder: a character string, empty by default, and a flag saying whether an empty
 * choice is allowed.
 */
namespace SevenZip.CommandLineParser
{
	class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed;
	}
}
