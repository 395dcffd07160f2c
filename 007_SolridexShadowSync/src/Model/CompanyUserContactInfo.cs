namespace Solridex.ShadowSync.Model
{
	public partial class CompanyUserContactInfo
	{
	}
}
