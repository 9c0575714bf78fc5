/*
 * Event handler delegates for modification and registration events, each with its own argument
 * type.
 */
namespace UniversalCommunications
{
    public delegate void ModificationEventHandler(object sender, ModificationEventArgs e);

    public delegate void UoModificationEventHandler(object sender, UoModificationEventArgs e);

    public delegate void RegisterEventHandler(object sender, RegisterEventArgs e);
}
