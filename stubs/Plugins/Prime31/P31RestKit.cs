// Stand-in for Prime31's namespace P31RestKit: src/ imports it but uses nothing in it.
namespace P31RestKit
{
	internal static class NamespaceMarker
	{
	}
}
