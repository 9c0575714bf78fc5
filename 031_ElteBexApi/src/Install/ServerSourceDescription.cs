/*
 * Adds no members; it is a separate type over SourceBaseDescription's attributes.
 */
namespace ElteBex.Api.Install;

public class ServerSourceDescription : SourceBaseDescription
{}
