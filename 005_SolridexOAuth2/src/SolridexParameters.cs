/*
 * Parameter names, as string constants, for platform, workstation, application and application
 * version values.
 */
namespace Solridex.OAuth2
{
	public static class SolridexParameters
	{
		public const string Platform = "platform";
		public const string Workstation = "workstation";
		public const string Application = "application";
		public const string ApplicationVersion = "application_version";
	}
}
