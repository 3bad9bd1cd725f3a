// Stand-in for the Opencoding debug console's CommandHandlerAttribute (Opencoding.CommandHandlerSystem, a Unity store asset, not available here): marks a method as a console command; CommandHandlers finds it.
using System;

namespace Opencoding.CommandHandlerSystem
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandHandlerAttribute : Attribute
	{
		public string Description { get; set; }
	}
}
