// Stand-in for the platform's JSON serialiser, handing on to Newtonsoft.Json: a property marked with
// AliasAttribute is written under the alias, and null values are left out.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using VALRELIO.Runtime.Serialization.Label;

namespace VALRELIO.Runtime.Serialization.Label
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace VALRELIO.Runtime.Serialization.Json
{
    public static class JSONHelper
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new AliasContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        public static string SerializeToJsonString(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public static T DeserializeToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        private class AliasContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var alias = member.GetCustomAttribute<AliasAttribute>();
                if (alias != null)
                {
                    property.PropertyName = alias.Name;
                }
                return property;
            }
        }
    }
}
