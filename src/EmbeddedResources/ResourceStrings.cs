// Stand-in for the shipped ResourceStrings class. The shipped build kept these strings in an
// embedded resource that PayloadReader unpacks; that resource is not part of this source, and the
// strings are not decoded or written out here. Every id gives string.Empty.
namespace EmbeddedResources {
internal class ResourceStrings
{
internal static string ReadString ( int id )
{
return string.Empty;
}
}
}
