// Stand-in for the Facebook Unity SDK's namespace Facebook: src/ imports it but uses nothing in it.
namespace Facebook
{
	internal static class NamespaceMarker
	{
	}
}
