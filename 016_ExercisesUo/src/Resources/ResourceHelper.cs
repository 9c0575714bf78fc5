/*
 * Builds resource paths inside this assembly and forwards view-template lookups to the Client.Base
 * helper, with this assembly's view-template folder.
 */
using System.Windows;
using System.Windows.Controls;
using Client.Base.Resources;

namespace Exercises.Uo.Resources
{
	public static class ResourceHelper
	{
		private const string ResourcesAddress = @"/Exercises;component/Resources/";

		/// <summary>
		/// Evaluates to "/Exercises;component/Resources/Templates/View/".
		/// </summary>
		public static string ViewTemplateAddress { get; } = ResourcesAddress + @"Templates/View/";

		public static DataTemplate GetViewModelTemplate(string resourceDictionary, object key)
		{
			return Client.Base.Resources.ResourceHelper.GetViewModelTemplate(ViewTemplateAddress, resourceDictionary, key);
		}
	}
}
