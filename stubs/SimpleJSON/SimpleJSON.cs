// Stand-in for the SimpleJSON library: src only imports the namespace.
namespace SimpleJSON
{
    internal static class JSONNamespace
    {
    }
}
