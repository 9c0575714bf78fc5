using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace BaseCommunications.TCP.AbstractLayer
{
    /// <summary>
    /// Lets the binary formatter build from channel data only the types the commands carry: the program's own
    /// (unsigned) types, primitives, enums, strings, dates, versions, file infos, exceptions, and arrays and
    /// framework collections of these. Any other type is refused before it is built.
    /// </summary>
    public sealed class ChannelBinder : SerializationBinder
    {
        private static readonly Type[] ValueTypes =
        {
            typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan),
            typeof(Guid), typeof(Version), typeof(Nullable<>), typeof(FileSystemInfo), typeof(FileInfo), typeof(DirectoryInfo)
        };

        private static readonly string[] CollectionNamespaces =
        {
            "System.Collections", "System.Collections.Generic", "System.Collections.ObjectModel"
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsCarried(type))
                throw new SerializationException($"The type {typeName}, {assemblyName} is not carried on the channel.");
            return type;
        }

        private static bool IsCarried(Type type)
        {
            if (type.HasElementType)
                return IsCarried(type.GetElementType());
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return IsCarried(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsCarried);

            return !(type.Assembly.GetName().GetPublicKeyToken()?.Length > 0)
                || type.IsPrimitive || type.IsEnum || ValueTypes.Contains(type)
                || typeof(Exception).IsAssignableFrom(type)
                || CollectionNamespaces.Contains(type.Namespace);
        }
    }
}
