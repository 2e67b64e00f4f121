// Stand-in for I2 Localization: every term reads as itself, the source language.
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get(string Term)
		{
			return Term;
		}
	}
}
