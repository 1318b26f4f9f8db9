// The maker's tutorial-system namespace. Slot scripts import it, but nothing in it is used
// (ITutorialObject and TutorObjectType are global), so it only needs to exist.
namespace TutorialsysNS
{
}
