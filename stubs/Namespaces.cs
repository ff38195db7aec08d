// Stand-in for the C5 collections and Lorratix.UnityExtensions libraries: only their `using` lines are named, so empty namespaces do.
namespace C5
{
	internal static class NamespacePlaceholder { }
}

namespace Lorratix.UnityExtensions
{
	internal static class NamespacePlaceholder { }
}
