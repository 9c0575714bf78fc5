using ElteBex.Api.Model;

namespace UniversalInfrastructure.ElteBex
{
	/// <summary>
	/// The company record that the installer writes (ElteBex.Api CompanyInfo), as the service reads it.
	/// </summary>
	public class CompanyInfoReader
	{
		public string CompanyKey { get; private set; }

		/// <summary>
		/// Null when the company file is missing or unreadable.
		/// </summary>
		public static CompanyInfoReader Read()
		{
			var info = CompanyInfo.Read(out _);
			return info == null ? null : new CompanyInfoReader { CompanyKey = info.CompanyKey };
		}
	}
}
