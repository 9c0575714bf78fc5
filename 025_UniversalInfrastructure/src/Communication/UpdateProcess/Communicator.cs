/*
 * Recognises updater commands by namespace text in a descriptor; a null descriptor throws.
 */
namespace UniversalInfrastructure.Communication.UpdateProcess
{
    public static class Communicator
    {
        public static bool IsUpdaterDescriptor(string descriptor) =>
                                            descriptor.Contains(typeof(AbstractUpdaterCommand).Namespace);
    }
}
