/*
 * Holds a switch ID string and a post-string mode flag, both set by the constructor.
 */
namespace SevenZip.CommandLineParser
{
	public class CommandForm
	{
		public string IDString = "";
		public bool PostStringMode;

		public CommandForm(string idString, bool postStringMode)
		{
			IDString = idString;
			PostStringMode = postStringMode;
		}
	}
}
