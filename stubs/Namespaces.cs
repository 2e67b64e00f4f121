// Stand-in for the ArabicSupport and BadWordFilter plug-ins, which the game only imports.
namespace ArabicSupport
{
	// A namespace with no type is not seen from another assembly.
	internal static class ArabicSupportNamespace
	{
	}
}

namespace BadWordFilter
{
	internal static class BadWordFilterNamespace
	{
	}
}
