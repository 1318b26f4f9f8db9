/*
 * Global switch for dummy ads; IsDummyEnabled is hard-coded to false.
 */
namespace Advertisment
{
	public static class Consts
	{
		public static bool IsDummyEnabled => false;
	}
}
