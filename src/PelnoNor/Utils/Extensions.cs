// The namespace of the extension helpers; PackListView imports it though it calls none of them.
namespace PelnoNor.Utils.Extensions
{
}
