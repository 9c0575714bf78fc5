namespace OnlinePortalInfrastructure
{
	public partial class QueryMethods
	{
	}
}
