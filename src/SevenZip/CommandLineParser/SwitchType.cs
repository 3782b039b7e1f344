namespace SevenZip.CommandLineParser
{
	/// <summary>
	/// How a command line switch reads its suffix.
	/// </summary>
	public enum SwitchType
	{
		Simple,
		PostMinus,
		LimitedPostString,
		UnLimitedPostString,
		PostChar
	}
}
