// The maker's shared collection-extensions namespace. HeliPartCustom imports it, but nothing in
// it is used (the IsNullOrEmpty extension the code calls is global), so it only needs to exist.
namespace Smile.SharedLibraries.Utilities.Unity.Scripts.CollectionExtensions
{
}
