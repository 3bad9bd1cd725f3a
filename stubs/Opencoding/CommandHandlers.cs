// Stand-in for the Opencoding debug console's CommandHandlers (Opencoding.CommandHandlerSystem, a Unity store asset, not available here):
// a working replacement. RegisterCommandHandlers finds the [CommandHandler] methods of a type (static ones) or of an object (instance
// ones, its base classes' too); ExecuteCommand runs a typed line "Name arg1 "arg 2"": the name matched without case, the arguments
// converted to the parameter types (int, long, float, double, bool, string, enums by name), defaults filled for missing optional ones.
// An unknown name or wrong arguments print a message (DebugConsole.Log) and run nothing. Call it from the frame loop's thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text;
using Opencoding.Console;

namespace Opencoding.CommandHandlerSystem
{
	public static class CommandHandlers
	{
		class Handler
		{
			public string Name;
			public MethodInfo Method;
			public object Target;	// the object for instance methods, null for static ones
			public object Owner;	// what was registered: the object, or the Type
			public string Description;
		}

		static readonly List<Handler> s_Handlers = new List<Handler>();

		public static void RegisterCommandHandlers(Type type)
		{
			Register(type, type, null, BindingFlags.Static);
		}

		public static void RegisterCommandHandlers(object obj)
		{
			Register(obj, obj.GetType(), obj, BindingFlags.Instance);
		}

		// Takes the object, or the Type, that was registered.
		public static void UnregisterCommandHandlers(object owner)
		{
			s_Handlers.RemoveAll(h => ReferenceEquals(h.Owner, owner));
		}

		// The names of the commands registered now, sorted.
		public static List<string> CommandNames
		{
			get { return s_Handlers.Select(h => h.Name).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList(); }
		}

		static void Register(object owner, Type type, object target, BindingFlags kind)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo method in t.GetMethods(kind | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var attribute = method.GetCustomAttribute<CommandHandlerAttribute>(false);
					if (attribute == null)
						continue;
					MethodInfo root = method.GetBaseDefinition();
					if (s_Handlers.Any(h => ReferenceEquals(h.Target, target) && ReferenceEquals(h.Owner, owner) && h.Method.GetBaseDefinition() == root))
						continue;	// already registered, or an override of one that is
					s_Handlers.Add(new Handler { Name = method.Name, Method = method, Target = target, Owner = owner, Description = attribute.Description });
				}
			}
		}

		// Runs one typed line. True when a command ran to its end; false (with a message) for an empty line, an unknown
		// command, wrong arguments, or a command that threw.
		public static bool ExecuteCommand(string line)
		{
			List<string> words = Split(line ?? "");
			if (words == null)
			{
				DebugConsole.Log("Unclosed quote in: " + line);
				return false;
			}
			if (words.Count == 0)
				return false;
			string name = words[0];
			List<string> args = words.GetRange(1, words.Count - 1);
			List<Handler> matches = s_Handlers.Where(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)).Reverse().ToList();
			if (matches.Count == 0)
			{
				List<string> near = CommandNames.Where(n => n.StartsWith(name, StringComparison.OrdinalIgnoreCase)).Take(10).ToList();
				DebugConsole.Log("Unknown command: " + name + (near.Count > 0 ? ". Did you mean: " + string.Join(", ", near) + "?" : ""));
				return false;
			}
			string error = null;
			foreach (Handler handler in matches)	// the latest registered first
			{
				object[] values;
				string why = Fit(handler, args, out values);
				if (why == null)
					return Invoke(handler, values);
				if (error == null)
					error = why;
			}
			var message = new StringBuilder(error);
			foreach (Handler handler in matches)
				message.Append("\nUsage: ").Append(Usage(handler));
			DebugConsole.Log(message.ToString());
			return false;
		}

		static bool Invoke(Handler handler, object[] values)
		{
			try
			{
				handler.Method.Invoke(handler.Target, values);
				return true;
			}
			catch (TargetInvocationException e)
			{
				DebugConsole.Log("Command " + handler.Name + " failed: " + e.InnerException);
				return false;
			}
		}

		// Null when the arguments fit the method, else what is wrong.
		static string Fit(Handler handler, List<string> args, out object[] values)
		{
			ParameterInfo[] parameters = handler.Method.GetParameters();
			int required = parameters.Count(p => !p.IsOptional);
			values = null;
			if (args.Count < required || args.Count > parameters.Length)
			{
				string expected = required == parameters.Length ? required.ToString() : required + " to " + parameters.Length;
				string missing = args.Count < required ? Options(parameters[args.Count]) : "";
				return handler.Name + " takes " + expected + " argument(s), " + args.Count + " given." + missing;
			}
			var result = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterInfo parameter = parameters[i];
				if (i >= args.Count)
					result[i] = parameter.HasDefaultValue ? parameter.DefaultValue : (parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null);
				else if (!TryConvert(args[i], parameter.ParameterType, out result[i]))
					return "Argument " + (i + 1) + " (" + parameter.Name + ") of " + handler.Name + " must be " + TypeName(parameter.ParameterType) + ", not \"" + args[i] + "\"." + Options(parameter);
			}
			values = result;
			return null;
		}

		static bool TryConvert(string text, Type type, out object value)
		{
			value = null;
			if (type == typeof(string))
			{
				value = text;
				return true;
			}
			if (type.IsEnum)
			{
				string found = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
				if (found != null)
					value = Enum.Parse(type, found);
				return found != null;
			}
			if (type == typeof(bool))
			{
				if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1")
					value = true;
				else if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0")
					value = false;
				return value != null;
			}
			if (type == typeof(int))
				return TryParse<int>(text, NumberStyles.Integer, out value);
			if (type == typeof(long))
				return TryParse<long>(text, NumberStyles.Integer, out value);
			if (type == typeof(float))
				return TryParse<float>(text, NumberStyles.Float, out value);
			if (type == typeof(double))
				return TryParse<double>(text, NumberStyles.Float, out value);
			return false;
		}

		static bool TryParse<T>(string text, NumberStyles style, out object value) where T : INumber<T>
		{
			T number;
			bool ok = T.TryParse(text, style, CultureInfo.InvariantCulture, out number);
			value = number;
			return ok;
		}

		static string TypeName(Type type)
		{
			if (type.IsEnum)
				return "one of " + string.Join(", ", Enum.GetNames(type));
			if (type == typeof(int)) return "int";
			if (type == typeof(long)) return "long";
			if (type == typeof(float)) return "float";
			if (type == typeof(double)) return "double";
			if (type == typeof(bool)) return "bool (true or false)";
			if (type == typeof(string)) return "string";
			return type.Name + " (not typable in the console)";
		}

		// The names an [Autocomplete] parameter offers, as a hint after a message ("" when none or when they cannot be had now).
		static string Options(ParameterInfo parameter)
		{
			var autocomplete = parameter.GetCustomAttribute<AutocompleteAttribute>();
			if (autocomplete == null)
				return "";
			List<string> options;
			try
			{
				options = autocomplete.Options();
			}
			catch (Exception)
			{
				return "";	// the data that offers them is not loaded
			}
			if (options.Count == 0)
				return "";
			return " Names for " + parameter.Name + ": " + string.Join(", ", options.Take(20)) + (options.Count > 20 ? ", … (" + options.Count + ")" : "");
		}

		static string Usage(Handler handler)
		{
			var usage = new StringBuilder(handler.Name);
			foreach (ParameterInfo parameter in handler.Method.GetParameters())
			{
				string type = parameter.ParameterType.IsEnum ? parameter.ParameterType.Name : TypeName(parameter.ParameterType).Split(' ')[0];
				if (parameter.IsOptional)
					usage.Append(" [").Append(parameter.Name).Append(':').Append(type).Append(" = ").Append(parameter.DefaultValue ?? "null").Append(']');
				else
					usage.Append(" <").Append(parameter.Name).Append(':').Append(type).Append('>');
			}
			if (!string.IsNullOrEmpty(handler.Description))
				usage.Append("  (").Append(handler.Description).Append(')');
			return usage.ToString();
		}

		// Words split at white space; double quotes group a word with spaces ("" is an empty word). Null for an unclosed quote.
		static List<string> Split(string line)
		{
			var words = new List<string>();
			var word = new StringBuilder();
			bool inWord = false, quoted = false;
			foreach (char c in line)
			{
				if (c == '"')
				{
					quoted = !quoted;
					inWord = true;
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (inWord)
						words.Add(word.ToString());
					word.Clear();
					inWord = false;
				}
				else
				{
					word.Append(c);
					inWord = true;
				}
			}
			if (quoted)
				return null;
			if (inWord)
				words.Add(word.ToString());
			return words;
		}
	}
}
