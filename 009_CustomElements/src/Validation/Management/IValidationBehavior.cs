/*
 * Contract for validation behaviors: a validity flag, an error message, a group and a Validate
 * call.
 */
using System.Windows;

namespace CustomElements.Validation.Management
{
	public interface IValidationBehavior
	{
        bool IsValid { get; set; }

        string ErrorMessage { get; set; }

        string Group { get; set; }

		void Validate();
	}
}
