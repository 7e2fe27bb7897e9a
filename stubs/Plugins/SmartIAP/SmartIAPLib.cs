// Stand-in for the SmartIAP store-billing plugin's namespace SmartIAPLib: src/ imports it but uses nothing in it.
namespace SmartIAPLib
{
	internal static class NamespaceMarker
	{
	}
}
