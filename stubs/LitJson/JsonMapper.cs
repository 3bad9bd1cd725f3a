// Stand-in for the maker's LitJson fork's JsonMapper (VelrilixServices.LitJson, not available here): maps
// objects to and from JSON as LitJson does, handing the parsing and writing on to Newtonsoft.Json.
// Mapped members: public fields (readonly ones are set too) and public properties (written when they can be
// read, set when they have a setter of any access), and non-public ones that carry JsonInclude or JsonAlias;
// JsonIgnore leaves a member out, JsonAlias names its key. Unknown keys are skipped, missing keys keep the
// member's default, numbers convert between the numeric types, enums are written as their number. A value of
// declared type object reads as this fork reads it: Dictionary<string, object>, List<object>, long for any integer
// (its callers unbox such values as long, e.g. an inventory revision's amount), double, string, bool or null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace VelrilixServices.LitJson
{
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

	public static class JsonMapper
	{
		const int MaxNestingDepth = 100;

		// by exact type of the value written
		static readonly Dictionary<Type, Action<object, JsonWriter>> exporters = new Dictionary<Type, Action<object, JsonWriter>>();
		// by type read into, then by the JSON value's type (long, double, string, bool)
		static readonly Dictionary<Type, Dictionary<Type, Func<object, object>>> importers = new Dictionary<Type, Dictionary<Type, Func<object, object>>>();

		static readonly NJ.JsonSerializer baseSerializer = CreateSerializer(false);
		static NJ.JsonSerializer serializer = baseSerializer;

		public static string ToJson(object obj)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			try
			{
				serializer.Serialize(new DepthLimitedWriter(text), obj);
			}
			catch (NJ.JsonException e)
			{
				throw new JsonException(e.Message, e);
			}
			return text.ToString();
		}

		public static T ToObject<T>(string json)
		{
			try
			{
				JToken token;
				using (var reader = new NJ.JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = NJ.DateParseHandling.None;
					reader.MaxDepth = MaxNestingDepth;
					token = JToken.ReadFrom(reader);
				}
				// read from the tree: its reader converts numbers between int, long, float and double
				return token.ToObject<T>(serializer);
			}
			catch (NJ.JsonException e)
			{
				throw new JsonException(e.Message, e);
			}
			catch (FormatException e)
			{
				throw new JsonException(e.Message, e);
			}
			catch (InvalidCastException e)
			{
				throw new JsonException(e.Message, e);
			}
			catch (OverflowException e)
			{
				throw new JsonException(e.Message, e);
			}
		}

		/// <summary>Values of exactly type T are written by the exporter from now on.</summary>
		public static void RegisterExporter<T>(ExporterFunc<T> exporter)
		{
			exporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
			serializer = CreateSerializer(true);
		}

		/// <summary>A JSON value of type TJson (long, double, string or bool) read into a TValue goes through
		/// the importer from now on.</summary>
		public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
		{
			Dictionary<Type, Func<object, object>> byJson;
			if (!importers.TryGetValue(typeof(TValue), out byJson))
			{
				byJson = new Dictionary<Type, Func<object, object>>();
				importers[typeof(TValue)] = byJson;
			}
			byJson[typeof(TJson)] = input => importer((TJson)input);
			serializer = CreateSerializer(true);
		}

		static NJ.JsonSerializer CreateSerializer(bool custom)
		{
			return NJ.JsonSerializer.Create(new NJ.JsonSerializerSettings
			{
				ContractResolver = new Resolver(custom),
				ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
				ConstructorHandling = NJ.ConstructorHandling.AllowNonPublicDefaultConstructor,
				DateParseHandling = NJ.DateParseHandling.None,
				Culture = CultureInfo.InvariantCulture,
			});
		}

		// a JSON value as LitJson gives it for a member of type object
		static object Plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dictionary[property.Name] = Plain(property.Value);
					}
					return dictionary;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(Plain(item));
					}
					return list;
				default:
					return ((JValue)token).Value;
			}
		}

		sealed class Resolver : DefaultContractResolver
		{
			readonly bool custom;

			public Resolver(bool custom)
			{
				this.custom = custom;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				JsonContract contract = base.CreateContract(objectType);
				if (objectType == typeof(object))
				{
					contract.Converter = new PlainConverter();
				}
				else if (custom)
				{
					Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
					Action<object, JsonWriter> exporter;
					Dictionary<Type, Func<object, object>> byJson;
					exporters.TryGetValue(type, out exporter);
					importers.TryGetValue(type, out byJson);
					if (exporter != null || byJson != null)
					{
						contract.Converter = new CustomConverter(exporter, byJson);
					}
				}
				return contract;
			}

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
				var members = new List<MemberInfo>();
				members.AddRange(objectType.GetFields(BindingFlags.Public | BindingFlags.Instance));
				foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (property.GetIndexParameters().Length == 0)
					{
						// taken from its declaring type, where a private setter is still seen
						members.Add(property.DeclaringType == property.ReflectedType ? property
							: property.DeclaringType.GetProperty(property.Name, own | BindingFlags.Public, null, property.PropertyType, Type.EmptyTypes, null));
					}
				}
				for (Type type = objectType; type != null; type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(own))
					{
						if (Named(field))
						{
							members.Add(field);
						}
					}
					foreach (PropertyInfo property in type.GetProperties(own))
					{
						if (Named(property) && property.GetIndexParameters().Length == 0)
						{
							members.Add(property);
						}
					}
				}
				return members;
			}

			static bool Named(MemberInfo member)
			{
				return member.IsDefined(typeof(JsonInclude), true) || member.IsDefined(typeof(JsonAlias), true);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, NJ.MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				JsonAlias alias = member.GetCustomAttribute<JsonAlias>(true);
				property.PropertyName = alias != null ? alias.Alias : member.Name;
				property.Ignored = member.IsDefined(typeof(JsonIgnore), true);
				property.ValueProvider = new ReflectionValueProvider(member);
				property.ShouldSerialize = null;
				property.ShouldDeserialize = null;
				property.GetIsSpecified = null;
				property.SetIsSpecified = null;
				var propertyInfo = member as PropertyInfo;
				property.Readable = propertyInfo == null || propertyInfo.GetGetMethod(true) != null;
				property.Writable = propertyInfo == null || propertyInfo.GetSetMethod(true) != null;
				return property;
			}

			// a member whose alias accepts the original name is also set from a key of its own name
			protected override IList<JsonProperty> CreateProperties(Type type, NJ.MemberSerialization memberSerialization)
			{
				IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
				var names = new HashSet<string>();
				foreach (JsonProperty property in properties)
				{
					names.Add(property.PropertyName);
				}
				var all = new List<JsonProperty>(properties);
				foreach (JsonProperty property in properties)
				{
					IList<Attribute> aliases = property.AttributeProvider.GetAttributes(typeof(JsonAlias), true);
					if (aliases.Count == 0 || !((JsonAlias)aliases[0]).AcceptOriginal || property.Ignored || !property.Writable || !names.Add(property.UnderlyingName))
					{
						continue;
					}
					all.Add(new JsonProperty
					{
						PropertyName = property.UnderlyingName,
						UnderlyingName = property.UnderlyingName,
						PropertyType = property.PropertyType,
						DeclaringType = property.DeclaringType,
						ValueProvider = property.ValueProvider,
						AttributeProvider = property.AttributeProvider,
						Readable = false,
						Writable = true,
					});
				}
				return all;
			}
		}

		sealed class PlainConverter : NJ.JsonConverter
		{
			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object);
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
			{
				return Plain(JToken.Load(reader));
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		sealed class CustomConverter : NJ.JsonConverter
		{
			readonly Action<object, JsonWriter> exporter;
			readonly Dictionary<Type, Func<object, object>> importers;

			public CustomConverter(Action<object, JsonWriter> exporter, Dictionary<Type, Func<object, object>> importers)
			{
				this.exporter = exporter;
				this.importers = importers;
			}

			public override bool CanRead
			{
				get { return importers != null; }
			}

			public override bool CanWrite
			{
				get { return exporter != null; }
			}

			public override bool CanConvert(Type objectType)
			{
				return true;
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
			{
				exporter(value, new JsonWriter(writer));
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
			{
				JToken token = JToken.Load(reader);
				object value = token is JValue ? Plain(token) : null;
				Func<object, object> importer;
				if (value != null && importers.TryGetValue(value.GetType(), out importer))
				{
					return importer(value);
				}
				// no importer for this JSON value: mapped as without importers
				return token.ToObject(objectType, baseSerializer);
			}
		}

		// LitJson refuses to nest deeper than 100 (a self-made value such as a vector's normalized copy)
		sealed class DepthLimitedWriter : NJ.JsonTextWriter
		{
			public DepthLimitedWriter(TextWriter textWriter) : base(textWriter) { }

			public override void WriteStartObject()
			{
				CheckDepth();
				base.WriteStartObject();
			}

			public override void WriteStartArray()
			{
				CheckDepth();
				base.WriteStartArray();
			}

			void CheckDepth()
			{
				if (Top >= MaxNestingDepth)
				{
					throw new JsonException("Max allowed object depth reached while trying to export to JSON");
				}
			}
		}
	}
}
